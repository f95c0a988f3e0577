/*
 * Base view model contract combining property change notification, data error info and object
 * validation, plus ReevaluateAllProperties.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace JalveTec.Presentation.ViewModel.Interfaces
{
    public interface IViewModelBase : INotifyPropertyChanged, INotifyDataErrorInfo, IValidatableObject
    {
        void ReevaluateAllProperties();
    }
}
