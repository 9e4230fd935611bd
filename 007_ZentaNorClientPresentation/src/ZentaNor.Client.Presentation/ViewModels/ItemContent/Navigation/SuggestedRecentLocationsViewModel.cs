/*
 * Shows suggested recent locations for an email address. Initialize stores the address, Name
 * inserts it into a localized format string, and children are reported as not sortable.
 */
using System.Windows.Media.Imaging;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Presentation.Annotations;
using ZentaNor.Client.Presentation.Properties;

namespace ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation
{
    [UsedImplicitly]
    public class SuggestedRecentLocationsViewModel : ItemViewModel
    {
        public const string ID = "SuggestedLocations";

        public SuggestedRecentLocationsViewModel()
            : base(true)
        {
        }

        public void Initialize(string emailAddressForSuggestion)
        {
            EmailAddressForSuggestion = emailAddressForSuggestion;
        }

        protected override BitmapSource CreateImage(bool smallIcon)
        {
            return null;
        }

        public override string Name
        {
            // Formatted on each read, so a later change to EmailAddressForSuggestion appears in
            // the next read even though no change is raised; a null address formats as empty text.
            get { return string.Format(Resources.SuggestiveRecentLocationsItemName, EmailAddressForSuggestion); }
        }

        public override string Id
        {
            get
            {
                return ID;
            }
        }

        public override bool IsChildItemsSortable
        {
            get
            {
                return false;
            }
        }

        public string EmailAddressForSuggestion { get; set; }
    }
}
