/*
 * Adds two members to the validation base: a close command whose assignment notifies bindings, and
 * an IsForceClosed flag that raises no notification.
 */
using System.Windows.Input;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels {
    /// <summary>
    /// Base fot the dialogs, supports data validation and provides dialog closing methods
    /// </summary>
    public abstract class ValidatedDialogReactiveObject : NotifyDataErrorInfoViewModelBase, IDialogViewModel {
        private ICommand closeDialogCommand;

        /// <summary>
        /// The name is handed unchanged to the validation base.
        /// </summary>
        protected ValidatedDialogReactiveObject(string validationPropertyName) : base(validationPropertyName) { }


        public ICommand CloseDialogCommand {
            get => closeDialogCommand;
            set => this.RaiseAndSetIfChanged(ref closeDialogCommand, value);
        }

        public bool IsForceClosed { get; set; }
    }
}
