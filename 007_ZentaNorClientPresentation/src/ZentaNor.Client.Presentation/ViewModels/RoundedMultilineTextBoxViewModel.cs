/*
 * Holds the text of a multiline rounded text box and notifies bindings when it is set.
 */
using ZentaNor.Client.Presentation.Helpers;
using ReactiveUI;
using System.Reflection.Emit;

namespace ZentaNor.Client.Presentation.ViewModels
{
    public class RoundedMultilineTextBoxViewModel : ViewModelReactiveObject
    {
        private string text;
        public string Text
        {
            get => text;
            // Notifies on every assignment, even when the new text equals the old one.
            set
            {
                text = value;
                this.RaisePropertyChanged(x => x.Text);
            }
        }
    }
}
