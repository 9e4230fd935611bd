/*
 * Holds the lock, sign and approval flags shown in the profile details status row. HasStatus is
 * true when any of the flags is set. Each setter also raises HasStatus, so a binding on it updates
 * whenever one flag changes.
 */
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels.DocumentDetailsPanel
{
    public class ProfileDetailsStatusItemViewModel: ProfileDetailsItemViewModel
    {
        private bool isLocked;
        private bool isSigned;
        private bool isApproved;

        public bool IsLocked
        {
            get => isLocked; 
            set
            {
                this.RaiseAndSetIfChanged(ref isLocked, value);
                this.RaisePropertyChanged(nameof(HasStatus));
            }
        }

        public bool IsSigned
        {
            get => isSigned; 
            set
            {
                this.RaiseAndSetIfChanged(ref isSigned, value);
                this.RaisePropertyChanged(nameof(HasStatus));
            }
        }

        public bool IsApproved
        {
            get => isApproved;
            set
            {
                this.RaiseAndSetIfChanged(ref isApproved, value);
                this.RaisePropertyChanged(nameof(HasStatus));
            }
        }
        /// <summary>
        /// Locked alone gives true; with all three flags false it is false and no status is shown.
        /// </summary>
        public bool HasStatus => IsSigned || IsLocked || IsApproved;

        public override string AutomationId { get; } = "ProfileDetailsStatus";
    }
}
