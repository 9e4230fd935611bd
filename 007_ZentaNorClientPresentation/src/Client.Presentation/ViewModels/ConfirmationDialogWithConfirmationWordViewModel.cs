/*
 * Keeps a confirm button disabled until the typed word matches an expected word. The constructor
 * watches EnteredConfiraWord, compares each value with ExpectedConfirmatioWord ignoring case, and
 * writes the result into IsConfirmButtonEnabled, which a view can bind to.
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Linq;
using ReactiveUI;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Presentation.Tools;

namespace ZentaNor.Client.Presentation.ViewModels
{
    public class ConfirmationDialogWithConfirmationWordViewModel : DialogReactiveObject
    {
        private string enteredConfiraWord;
        private bool isConfirmButtonEnabled;

        public ConfirmationDialogWithConfirmationWordViewModel(IExceptionLogger exceptionLogger)
        {
            // A blank or unset expected word always yields false, so nothing can enable the button
            // then. For example, expected "DELETE" and typed "delete" gives true, while "delet"
            // gives false. The check reruns only when EnteredConfiraWord changes, and it reads
            // ExpectedConfirmatioWord at that moment.
            this.WhenAnyValue(vm => vm.EnteredConfiraWord)
                .Select(value => !string.IsNullOrWhiteSpace(ExpectedConfirmatioWord) && string.Equals(ExpectedConfirmatioWord, value, StringComparison.OrdinalIgnoreCase))
                .SubscribeUISafe(value => IsConfirmButtonEnabled = value, exceptionLogger)
                .DisposeWith(this);
        }

        public string EnteredConfiraWord
        {
            get => enteredConfiraWord;
            set => this.RaiseAndSetIfChanged(ref enteredConfiraWord, value);
        }

        public bool IsConfirmButtonEnabled
        {
            get => isConfirmButtonEnabled;
            set => this.RaiseAndSetIfChanged(ref isConfirmButtonEnabled, value);
        }

        public string ExpectedConfirmatioWord { get; set; }

    }
}
