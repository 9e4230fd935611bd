/*
 * Holds a password entry with a hint text and switches a fixed validation error on or off through
 * the base class's error support.
 */
using ReactiveUI;
using System.Collections.Generic;
using System.Linq;

namespace ZentaNor.Client.Presentation.ViewModels
{
    public class PasswordBoxViewModel : NotifyDataErrorInfoViewModelBase
    {
        private string enteredPassword = string.Empty;
        /// <summary>
        /// The base is given the EnteredPassword property name; SetError and ClearError only swap
        /// its error list between one fixed "error" message and none.
        /// </summary>
        public PasswordBoxViewModel() : base(nameof(EnteredPassword))
        {
            errorMessages = new List<string>();
            errorMessages.Add("error");
        }

        List<string> errorMessages;
        public void SetError()
        {
            SetValidationErrors(errorMessages);
        }

        public void ClearError()
        {
            SetValidationErrors(Enumerable.Empty<string>());
        }

        public string EnteredPassword
        {
            get => enteredPassword;
            // Raises PropertyChanged on every set, even when the value is unchanged.
            set
            {
                enteredPassword = value;
                this.RaisePropertyChanged(x => x.EnteredPassword);
            }
        }

        string passwordHintText;
        public string PasswordHintText
        {
            get => passwordHintText;
            set => this.RaiseAndSetIfChanged(ref passwordHintText, value);
        }
    }
}
