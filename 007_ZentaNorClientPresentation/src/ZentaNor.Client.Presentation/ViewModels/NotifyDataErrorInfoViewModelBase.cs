/*
 * Keeps one list of error messages for a single property, named in the constructor, and reports it
 * to the view through INotifyDataErrorInfo. Subclasses replace the whole list with
 * SetValidationErrors, which notifies listeners of both the errors and HasErrors.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ZentaNor.Client.Presentation.ViewModels
{
    /// <summary>
    /// A view model that validates one of its properties: the errors set for it are told to the view through
    /// <see cref="INotifyDataErrorInfo"/>.
    /// </summary>
    public abstract class NotifyDataErrorInfoViewModelBase : ViewModelReactiveObject, INotifyDataErrorInfo
    {
        private readonly string validationPropertyName;
        private List<string> validationErrors = new List<string>();

        protected NotifyDataErrorInfoViewModelBase(string validationPropertyName)
        {
            this.validationPropertyName = validationPropertyName;
        }

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        public bool HasErrors => validationErrors.Any();

        public IEnumerable GetErrors(string propertyName)
        {
            // A null or empty name asks for the errors of the whole object, so it gets the same
            // list as the validated property. Any other name gets an empty sequence.
            return string.IsNullOrEmpty(propertyName) || propertyName == validationPropertyName ? validationErrors : Enumerable.Empty<string>();
        }

        protected void SetValidationErrors(IEnumerable<string> errors)
        {
            // The errors are copied into a new list, so later changes to the caller's sequence are
            // not seen. A null argument throws.
            validationErrors = errors.ToList();
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(validationPropertyName));
            // HasErrors is computed, so it raises no notification of its own and must be announced
            // here after each replacement.
            this.RaisePropertyChanged(nameof(HasErrors));
        }
    }
}
