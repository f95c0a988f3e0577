using Castle.MicroKernel;
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.SubSystems.Configuration;
using Castle.Windsor;
using System;
using System.Collections.Generic;
using JalveTec.Model;
using JalveTec.Presentation.ViewModel.Interfaces;

namespace JalveTec.Infrastructure.Windsor.Installer
{
    #region Public Classes

    /// <summary>
    /// Castle Windsor Installer zum Registrieren der einzelnen Factory-Methoden.
    /// Durch Factory-Methoden können Ansichten-Modelle initialisiert werden die Daten zugewiesen bekommen.
    /// </summary>
    public class FactoryInstallers : WindsorInstallerBase
    {
        /// <summary>
        /// Each Func is a singleton delegate that resolves a fresh view model on every call. The
        /// anonymous object property names must match the constructor parameter names, otherwise
        /// Windsor cannot supply the argument.
        /// </summary>
        protected override IEnumerable<IRegistration> Provide(IWindsorContainer container, IConfigurationStore store)
        {
            // The property name "model" must match the PrinterItemViewModel constructor parameter.
            yield return Component.For<Func<PrinterModel, IPrinterItemViewModel>>().UsingFactoryMethod(
                k => new Func<PrinterModel, IPrinterItemViewModel>(initial => k.Resolve<IPrinterItemViewModel>(Arguments.FromProperties(new { model = initial })))).LifestyleSingleton();

            // The property name "name" must match the group view model constructor parameter.
            yield return Component.For<Func<string, IPrinterGroupItemViewModel>>().UsingFactoryMethod(
                k => new Func<string, IPrinterGroupItemViewModel>(name => k.Resolve<IPrinterGroupItemViewModel>(Arguments.FromProperties(new { name })))).LifestyleSingleton();

            yield return Component.For<Func<IAttentionViewModel>>().UsingFactoryMethod(
                k => new Func<IAttentionViewModel>(() => k.Resolve<IAttentionViewModel>())).LifestyleSingleton();
        }
    }

    #endregion
}
