/*
 * Registers the single IDalroToRegistryBackend implementation as a singleton, choosing the mock
 * only when App.BackendType is Mock and the real backend for every other value, File included.
 */
using JalveTec.Backend;
using JalveTec.Backend.Mock;
using JalveTec.Presentation;
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.SubSystems.Configuration;
using Castle.Windsor;
using System.Collections.Generic;

namespace JalveTec.Infrastructure.Windsor.Installer
{
    /// <summary>
    /// Castle Windsor Installer zum Initialisieren der Komponente
    /// <see cref="JalveTec.Backend.DalroToRegistryBackend"/>.
    /// </summary>
    public class DalroToRegistryBackendInstaller : WindsorInstallerBase
    {
        #region Properties

        protected override IEnumerable<IRegistration> Provide(IWindsorContainer container, IConfigurationStore store)
        {
            // Read once, when the installer's Provide runs during Install; changing
            // App.BackendType afterwards does not swap the registered implementation.
            switch (App.BackendType)
            {
                case BackendType.Mock:
                    yield return Component.For<IDalroToRegistryBackend>().ImplementedBy<MockDalroToRegistryBackend>().LifestyleSingleton();
                    break;

                default:
                    yield return Component.For<IDalroToRegistryBackend>().ImplementedBy<DalroToRegistryBackend>().LifestyleSingleton();
                    break;
            }
        }

        #endregion
    }
}
