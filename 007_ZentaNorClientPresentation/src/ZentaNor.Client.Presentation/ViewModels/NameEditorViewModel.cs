using System.IO;
using System.Linq;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels
{
    /// <summary>
    /// The editor of a container's name in its profile dialog: the name, the one it had, and whether it can be used.
    /// </summary>
    public class NameEditorViewModel : ReactiveObject
    {
        private string name;
        private string originalName;
        private bool isRenamingEnabled;
        private bool isNameInEditMode;
        private bool isNameValid = true;
        private bool isNameEditorFocused;

        public string Name
        {
            get => name;
            set => this.RaiseAndSetIfChanged(ref name, value);
        }

        public string OriginalName
        {
            get => originalName;
            set => this.RaiseAndSetIfChanged(ref originalName, value);
        }

        public bool IsRenamingEnabled
        {
            get => isRenamingEnabled;
            set => this.RaiseAndSetIfChanged(ref isRenamingEnabled, value);
        }

        public bool IsNameInEditMode
        {
            get => isNameInEditMode;
            set => this.RaiseAndSetIfChanged(ref isNameInEditMode, value);
        }

        public bool IsNameValid
        {
            get => isNameValid;
            private set => this.RaiseAndSetIfChanged(ref isNameValid, value);
        }

        /// <summary>Gets or sets whether the name box has the keyboard focus (the view follows it).</summary>
        public bool IsNameEditorFocused
        {
            get => isNameEditorFocused;
            set => this.RaiseAndSetIfChanged(ref isNameEditorFocused, value);
        }

        /// <summary>Checks that the name is not empty and holds no character a name cannot hold.</summary>
        public bool ValidateName()
        {
            IsNameValid = !IsRenamingEnabled
                || (!string.IsNullOrWhiteSpace(Name) && !Name.Any(character => Path.GetInvalidFileNameChars().Contains(character)));
            return IsNameValid;
        }

        public void ForceSetFocusToNameEditor()
        {
            IsNameEditorFocused = false;
            IsNameEditorFocused = true;
        }
    }
}
