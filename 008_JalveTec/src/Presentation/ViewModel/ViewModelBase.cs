/*
 * Gives the view models INotifyPropertyChanged and INotifyDataErrorInfo through one notification
 * method. Errors are not stored; HasErrors and GetErrors run Validate anew on each call, and
 * derived classes override Validate to add their rules.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using JalveTec.Presentation.ViewModel.Interfaces;

namespace JalveTec.Presentation.ViewModel
{
    /// <summary>Change notification and validation of the view models (no WPF types).</summary>
    public abstract class ViewModelBase : IViewModelBase
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            // Each property change is also reported as an error change, so the view asks again for
            // that property's errors.
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        }

        /// <summary>Tells the views that every property may have changed.</summary>
        public void ReevaluateAllProperties()
        {
            // An empty property name means all properties to PropertyChangedEventArgs listeners.
            OnPropertyChanged(string.Empty);
        }

        /// <summary>
        /// Runs the full validation on every read.
        /// </summary>
        public bool HasErrors => Validate(new ValidationContext(this)).Any(r => r != ValidationResult.Success);

        public IEnumerable GetErrors(string propertyName)
        {
            // A null or empty name returns the errors of every member.
            return Validate(new ValidationContext(this)).Where(r => r != ValidationResult.Success && (string.IsNullOrEmpty(propertyName) || r.MemberNames.Contains(propertyName))).ToList();
        }

        public virtual IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            // By default a view model has no errors.
            yield break;
        }
    }
}
