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
    /// <see cref="PrinterBackend"/>.
    /// </summary>
    public class PrinterBackendInstaller : WindsorInstallerBase
    {
        #region Properties

        /// <summary>
        /// Unlike the other backends, the printer backend is transient: each resolve yields a new
        /// instance. File is a distinct choice here, while Mock selects the mock and every other
        /// value selects PrinterBackend.
        /// </summary>
        protected override IEnumerable<IRegistration> Provide(IWindsorContainer container, IConfigurationStore store)
        {
            switch (App.BackendType)
            {
                case BackendType.Mock:
                    yield return Component.For<IPrinterBackend>().ImplementedBy<MockPrinterBackend>().LifestyleTransient();
                    break;

                case BackendType.File:
                    yield return Component.For<IPrinterBackend>().ImplementedBy<FilePrinterBackend>().LifestyleTransient();
                    break;

                default:
                    yield return Component.For<IPrinterBackend>().ImplementedBy<PrinterBackend>().LifestyleTransient();
                    break;
            }
        }
        #endregion
    }
}
