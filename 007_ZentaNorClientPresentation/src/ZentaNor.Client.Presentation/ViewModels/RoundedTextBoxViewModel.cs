/*
 * Holds the text of a single-line rounded text box for binding.
 */
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels
{
    public class RoundedTextBoxViewModel : ViewModelReactiveObject
    {
        private string text;
        public string Text
        {
            get => text;
            // Notifies on every assignment, equal values included.
            set
            {
                text = value;
                this.RaisePropertyChanged(x => x.Text);
            }
        }

    }
}
