/*
 * Registers the open generic IChangeManager<>, so a request for any closed form gets
 * ChangeManager<> closed over the same type argument.
 */
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.SubSystems.Configuration;
using Castle.Windsor;
using JalveTec.Manager;
using JalveTec.Manager.Interfaces;

namespace JalveTec.Infrastructure.Windsor.Installer
{
    public class UtilityInstaller : WindsorInstallerBase
    {
        #region Properties
        protected override System.Collections.Generic.IEnumerable<IRegistration> Provide(IWindsorContainer container, IConfigurationStore store)
        {
            // Transient, so each resolve gets its own change manager.
            yield return Component.For(typeof(IChangeManager<>)).ImplementedBy(typeof(ChangeManager<>)).LifestyleTransient();
        }
        #endregion
    }
}
