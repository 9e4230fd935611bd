/*
 * Holds one combo-box entry: its display Text, the typed ItemValue it stands for, and an IsEnabled
 * flag, each notifying bindings only when the value changes.
 */
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels.ImageConversion
{
    public class ComboBoxItemViewModel<TValue> : ViewModelReactiveObject
    {
        private string text;
        public string Text
        {
            get => text;
            set => this.RaiseAndSetIfChanged(ref text, value);
        }

        private TValue itemValue;
        public TValue ItemValue
        {
            get => itemValue;
            set => this.RaiseAndSetIfChanged(ref itemValue, value);
        }

        /// <summary>
        /// Entries start enabled, and ComboBoxViewModel's DisableItems and EnableItems switch them
        /// off and on.
        /// </summary>
        private bool isEnabled = true;
        public bool IsEnabled
        {
            get => isEnabled;
            set => this.RaiseAndSetIfChanged(ref isEnabled, value);
        }
    }
}
