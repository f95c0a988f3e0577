/*
 * Registers the printer manager and the exception manager, each as one shared instance per
 * container.
 */
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.SubSystems.Configuration;
using Castle.Windsor;
using System.Collections.Generic;
using JalveTec.Infrastructure.ExceptionManagement;
using JalveTec.Infrastructure.ExceptionManagement.Interfaces;
using JalveTec.Manager;
using JalveTec.Manager.Interfaces;

namespace JalveTec.Infrastructure.Windsor.Installer
{
    public class ManagerInstaller : WindsorInstallerBase
    {
        #region Properties

        protected override IEnumerable<IRegistration> Provide(IWindsorContainer container, IConfigurationStore store)
        {
            yield return Component.For<IPrnManager>().ImplementedBy<PrnManager>().LifestyleSingleton();
            // As a singleton, ExceptionManager builds its policies only once; Windsor fills its
            // constructor with the IAttentionDlgService and ILocalizationService registrations.
            yield return Component.For<IExceptionManager>().ImplementedBy<ExceptionManager>().LifestyleSingleton();
        }
        #endregion
    }
}
