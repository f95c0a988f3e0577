/*
 * Registers every UserControl subclass in this assembly as a singleton, so each resolve of a given
 * view type returns the same control instance.
 */
using Castle.Core;
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.SubSystems.Configuration;
using Castle.Windsor;
using System.Windows.Controls;

namespace JalveTec.Infrastructure.Windsor.Installer
{
    /// <summary>
    /// Castle Windsor Installer zum Registrieren der angezeigten View.
    /// </summary>
    public class ViewInstaller : IWindsorInstaller
    {
        #region Methods

        public void Install(IWindsorContainer container, IConfigurationStore store)
        {
            // The assembly is scanned here, so a new UserControl needs no registration line of its
            // own.
            container.Register(
                Classes.FromThisAssembly()
                       .BasedOn<UserControl>()
                       .LifestyleSingleton()
            );
        }
        #endregion
    }
}
