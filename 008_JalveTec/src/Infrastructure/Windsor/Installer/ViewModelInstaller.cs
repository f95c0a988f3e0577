using Caliburn.Micro;
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.SubSystems.Configuration;
using Castle.Windsor;
using JalveTec.Presentation.ViewModel;
using JalveTec.Presentation.ViewModel.Interfaces;

namespace JalveTec.Infrastructure.Windsor.Installer
{
    /// <summary>
    /// Castle Windsor Installer zum Registrieren der einzelnen Ansichten-Modelle.
    /// </summary>
    public class ViewModelInstaller : IWindsorInstaller
    {
        #region Methods

        /// <summary>
        /// Registration order matters: ConfigureFor entries set transient lifestyles for the listed
        /// interfaces, and Configure then applies singleton to the rest.
        /// </summary>
        public void Install(IWindsorContainer container, IConfigurationStore store)
        {
            container.Register(Component.For<IEventAggregator>().ImplementedBy<EventAggregator>().LifestyleSingleton());

            // Caliburn registers all view model classes as singleton by default and this prevents
            // instantiation of more then one object of the same type. Therefore we configure some
            // additional registrations using the configuration presented by the factory method
            // defined in Caliburn.Micro.IoC class.
            container.Register(
                Classes.FromThisAssembly()
                    .BasedOn<IViewModelBase>()
                    .If(p => !p.Name.StartsWith("Mock") && p != typeof(JalveTec.Services.LocalizationService) && p != typeof(JalveTec.Manager.ChangeManager<>) && p != typeof(JalveTec.Model.FltItemViewModel))
                    .ConfigureFor<IAttentionViewModel>(c => c.LifestyleTransient())
                    .ConfigureFor<IPrinterGroupItemViewModel>(c => c.LifestyleTransient())
                    .ConfigureFor<IPrinterListViewModel>(c => c.LifestyleTransient())
                    .ConfigureFor<IPrinterItemViewModel>(c => c.LifestyleTransient())
                    .Configure(c => c.LifestyleSingleton())
                    .WithServiceAllInterfaces()
            );
        }
        #endregion
    }
}
