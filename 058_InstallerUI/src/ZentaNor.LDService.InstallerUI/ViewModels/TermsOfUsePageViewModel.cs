/*
 * Backs the terms-of-use page with a bindable acceptance flag and a pass-through that returns the
 * terms text stream from the shared Model.
 */
using System.IO;

namespace ZentaNor.LDService.InstallerUI.ViewModels
{
    public class TermsOfUsePageViewModel : BaseViewModel
    {
        private bool isTermOfUseAccepted;

        #region Properties

        public bool IsTermOfUseAccepted
        {
            get => isTermOfUseAccepted;
            set => RaiseAndSetIfChanged(ref isTermOfUseAccepted, value);
        }

        #endregion

        #region Constructors

        public TermsOfUsePageViewModel(Model model, IUiInteractionService uiInteractionService) : base(model, uiInteractionService)
        {
        }

        #endregion

        #region Methods

        public Stream GetTermsOfUseStream() => Model.GetTermsOfUseStream();

        #endregion
    }
}
