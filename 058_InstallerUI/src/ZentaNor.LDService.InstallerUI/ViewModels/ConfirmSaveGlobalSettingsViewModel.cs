/*
 * Plain data holder with a discard flag and a message text; it has no behaviour of its own.
 */
namespace ZentaNor.LDService.InstallerUI.ViewModels {
    public class ConfirmSaveGlobalSettingsViewModel {

        #region ctors
        public ConfirmSaveGlobalSettingsViewModel() { }
        #endregion

        #region Props
        public bool DiscardSettings { get; set; }
        
        public string Message { get; set; }
        #endregion
    }
}
