/*
 * Registers the shell with its tray, the main view and the WinForms tray icon.
 */
using JalveTec.Infrastructure.Interfaces;
using JalveTec.Presentation.Views;
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.SubSystems.Configuration;
using Castle.Windsor;
using System.Collections.Generic;
using System.Windows.Forms;

namespace JalveTec.Infrastructure.Windsor.Installer
{
    /// <summary>
    /// Castle Windsor Installer for all services.
    /// </summary>
    public class ScaffoldInstaller : WindsorInstallerBase
    {
        #region Properties

        protected override IEnumerable<IRegistration> Provide(IWindsorContainer container, IConfigurationStore store)
        {
            yield return Component.For<IShellWithTray>().ImplementedBy<ShellWithTray>().LifestyleSingleton();
            // Registered by its concrete type, so callers resolve MainView itself, and one
            // instance is shared.
            yield return Component.For<MainView>().LifestyleSingleton();
            // Transient: each resolve creates a new NotifyIcon rather than sharing one.
            yield return Component.For<NotifyIcon>().ImplementedBy<NotifyIcon>().LifestyleTransient();
        }
        #endregion
    }
}
