/*
 * Registers one ITpacPreconditionGuard under a name built by NamedPrefixed, so it has to be
 * resolved by that same name through ResolvePrefixed.
 */
using JalveTec.Backend;
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.SubSystems.Configuration;
using Castle.Windsor;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using JalveTec.Backend.Mock;
using JalveTec.Presentation;

namespace JalveTec.Infrastructure.Windsor.Installer
{
    /// <summary>
    /// Castle Windsor Installer für die benannte Registrierung der Bedingungsprüfung.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class TpacPreconditionGuardInstaller : WindsorInstallerBase
    {
        #region Properties

        protected override IEnumerable<IRegistration> Provide(IWindsorContainer container, IConfigurationStore store)
        {
            switch (App.BackendType)
            {
                case BackendType.Mock:
                // File falls through to Mock: the mock guard is used, and its name ends in "Mock",
                // not "File".
                case BackendType.File:
                    yield return Component.For<ITpacPreconditionGuard>().NamedPrefixed(BackendType.Mock.ToString()).ImplementedBy<MockPreconditionGuard>().LifestyleSingleton();
                    break;

                default:
                    // Every other backend type gets the real guard named
                    // "ITpacPreconditionGuard:Tpac", so lookups must pass
                    // BackendType.Tpac.ToString().
                    yield return Component.For<ITpacPreconditionGuard>().NamedPrefixed(BackendType.Tpac.ToString()).ImplementedBy<TpacPreconditionGuard>().LifestyleSingleton();
                    break;
            }
        }
        #endregion
    }
}
