/*
 * Registers the single ITpacSettingsBackend as a singleton, using the mock only for the Mock
 * backend type and the real TpacSettingsBackend for every other value.
 */
using JalveTec.Backend;
using JalveTec.Backend.Interfaces;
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
    /// <see cref="JalveTec.Backend.TpacSettingsBackend"/>.
    /// </summary>
    public class TpacSettingsBackendInstaller : WindsorInstallerBase
    {
        #region Properties

        protected override IEnumerable<IRegistration> Provide(IWindsorContainer container, IConfigurationStore store)
        {
            switch (App.BackendType)
            {
                // Unlike the precondition guard, File is not grouped with Mock here, so a File run
                // uses the real settings backend.
                case BackendType.Mock:
                    yield return Component.For<ITpacSettingsBackend>().ImplementedBy<MockTpacSettingsBackend>().LifestyleSingleton();
                    break;

                default:
                    yield return Component.For<ITpacSettingsBackend>().ImplementedBy<TpacSettingsBackend>().LifestyleSingleton();
                    break;
            }
        }

        #endregion
    }
}
