/*
 * Registers six application services (attention dialog, access hint, localization, tray, exception
 * queue and delay), each as one shared instance per container.
 */
using JalveTec.Model;
using JalveTec.Services;
using JalveTec.Services.Interfaces;
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.SubSystems.Configuration;
using Castle.Windsor;
using System.Collections.Generic;
using JalveTec.Manager;

namespace JalveTec.Infrastructure.Windsor.Installer
{
    /// <summary>
    /// Castle Windsor Installer for all services.
    /// </summary>
    public class ServiceInstaller : WindsorInstallerBase
    {
        #region Properties

        protected override IEnumerable<IRegistration> Provide(IWindsorContainer container, IConfigurationStore store)
        {
            // The attention-dialog and localization services registered here are the ones
            // ExceptionManager receives in its constructor and passes into its dialog, wrap and
            // ELog handlers.
            yield return Component.For<IAttentionDlgService>().ImplementedBy<AttentionDlgService>().LifestyleSingleton();
            yield return Component.For<IAccessHintService>().ImplementedBy<AccessHintService>().LifestyleSingleton();
            yield return Component.For<ILocalizationService>().ImplementedBy<LocalizationService>().LifestyleSingleton();
            yield return Component.For<ITrayService>().ImplementedBy<TrayService>().LifestyleSingleton();
            yield return Component.For<IExceptionQueueService>().ImplementedBy<ExceptionQueueService>().LifestyleSingleton();
            yield return Component.For<IDelayService>().ImplementedBy<DelayService>().LifestyleSingleton();
        }
        #endregion
    }
}
