/*
 * Registers the printer backend and its collaborators, picking implementations from
 * App.BackendType. Mock swaps in mock process creation, access checking and printing; File swaps
 * only the printer backend; any other value uses the real ones. Shared services are singletons.
 * The process creator, error detail provider and printer backend are transient, so each resolve
 * gets a new instance.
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
    /// <see cref="PrinterBackend"/>.
    /// </summary>
    public class PrinterBackendInstaller : WindsorInstallerBase
    {
        #region Properties

        protected override IEnumerable<IRegistration> Provide(IWindsorContainer container, IConfigurationStore store)
        {
            yield return Component.For<IStringFilter>().ImplementedBy<XmlSspsEntityFilter>().LifestyleSingleton();
            yield return Component.For<IPrinterAdapter>().ImplementedBy<JalveTec.Infrastructure.Commands.PrinterAdapter>().LifestyleSingleton();
            yield return Component.For<ILocalizationPersistance>().ImplementedBy<SettingsLocalizationPersistance>().LifestyleSingleton();
            yield return Component.For<IErrorXmlDetailProvider>().ImplementedBy<ErrorXmlDetailProvider>().LifestyleTransient();
            yield return Component.For<IPrinterSettingBackend>().ImplementedBy<PrinterSettingBackend>().LifestyleSingleton();
            // In Mock mode WinSpoolBackend serves only IDefaultPrinterBackend, so the default
            // printer still comes from the real spooler while access checks go to the mock.
            if (App.BackendType == BackendType.Mock)
            {
                yield return Component.For<IAsyncProcessCreator>().ImplementedBy<MockAsyncProcessCreator>().LifestyleTransient();
                yield return Component.For<ICheckPrinterAccessBackend>().ImplementedBy<MockCheckPrinterAccessBackend>().LifestyleSingleton();
                yield return Component.For<IDefaultPrinterBackend>().ImplementedBy<WinSpoolBackend>().LifestyleSingleton();
            }
            else
            {
                yield return Component.For<IAsyncProcessCreator>().ImplementedBy<AsyncProcessCreator>().LifestyleTransient();
                // One registration exposes both interfaces, so both resolve to the same single
                // WinSpoolBackend instance.
                yield return Component.For<IDefaultPrinterBackend, ICheckPrinterAccessBackend>().ImplementedBy<WinSpoolBackend>().LifestyleSingleton();
            }
            // File reaches the else branch above, so it keeps the real WinSpoolBackend and process
            // creator and differs only in IPrinterBackend.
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
