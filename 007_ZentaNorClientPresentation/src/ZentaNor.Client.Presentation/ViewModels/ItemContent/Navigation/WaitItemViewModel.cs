/*
 * Provides a disabled, non-container row with a localized wait title and no icon. It counts as a
 * RenviDex virtual container and keeps a fixed Id.
 */
using System.Windows.Media.Imaging;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Presentation.Annotations;
using ZentaNor.Client.Presentation.Properties;

namespace ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation
{
    [UsedImplicitly]
    public class WaitItemViewModel : ItemViewModel
    {
        private const string ID = "WaitItemViewModel";

        public WaitItemViewModel()
            : base(false)
        {
        }

        protected override BitmapSource CreateImage(bool smallIcon)
        {
            return null;
        }

        public override bool IsContainer { get { return false; } }

        public override bool IsEnabled { get { return false; } }

        public override string Id
        {
            get { return ID; }
        }

        /// <summary>
        /// Returns only the Id, without the parent path that other nodes put in front of theirs.
        /// </summary>
        public override string AutomationId => Id;

        public override string Name
        {
            get { return Resources.WaitItemTitle; }
        }

        public override bool IsRenviDexVirtualContainer => true;
    }
}
