using ZentaNor.Client.Common.Contracts.Models;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels
{
    /// <summary>
    /// A lookup value offered in the drop-down of a profile attribute.
    /// </summary>
    public class ProfileAttributeDropDownItemViewModel : ReactiveObject
    {
        private bool isSelected;

        public ProfileAttributeDropDownItemViewModel(LookupItem model, bool showParent)
        {
            Model = model;
            ShowParent = showParent;
            SelectCommand = ReactiveCommand.Create();
            ApplyProfileValue = ReactiveCommand.Create();
        }

        public LookupItem Model { get; }

        /// <summary>Gets whether the value's parent is shown beside it (when the parent attribute has no value yet).</summary>
        public bool ShowParent { get; }

        public bool IsSelected
        {
            get => isSelected;
            set => this.RaiseAndSetIfChanged(ref isSelected, value);
        }

        /// <summary>Gets the command that marks this value (run with the item itself).</summary>
        public ReactiveCommand<object> SelectCommand { get; }

        /// <summary>Gets the command that sets the marked value on the attribute.</summary>
        public ReactiveCommand<object> ApplyProfileValue { get; }
    }
}
