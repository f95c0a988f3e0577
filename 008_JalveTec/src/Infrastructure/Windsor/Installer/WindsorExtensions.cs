/*
 * Builds and looks up component names of the form "ServiceTypeName:suffix", so registration and
 * resolution agree on the name.
 */
using Castle.MicroKernel;
using Castle.MicroKernel.Registration;

namespace JalveTec.Infrastructure.Windsor.Installer
{
    /// <summary>
    /// Helperklasse zur benannten Registrierung und Abfrage von Komponenten im Container.
    /// </summary>
    internal static class WindsorExtensions
    {
        public static ComponentRegistration<TService> NamedPrefixed<TService>(this ComponentRegistration<TService> registration, string with) where TService : class
        {
            // Uses the simple type name without its namespace; for example, ITpacPreconditionGuard
            // with "Tpac" gives "ITpacPreconditionGuard:Tpac".
            return registration.Named($"{typeof(TService).Name}:{with}");
        }

        public static TService ResolvePrefixed<TService>(this IKernel container, string with)
        {
            return container.Resolve<TService>($"{typeof(TService).Name}:{with}");
        }
    }
}
