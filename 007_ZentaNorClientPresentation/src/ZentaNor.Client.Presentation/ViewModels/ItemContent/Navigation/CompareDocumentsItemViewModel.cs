/*
 * Holds a CompareDocumentsData object in a tree entry with a fixed Id, a localized name and no
 * icon. The data is null until Initialize stores it, and the CompareDocumentsData property then
 * returns that same reference.
 */
using System.Windows.Media.Imaging;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Presentation.Properties;

namespace ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation
{
    public class CompareDocumentsItemViewModel : ItemViewModel
    {
        private const string ID = "CompareDocumentItem";

        private CompareDocumentsData compareDocumentsData;

        public CompareDocumentsItemViewModel()
            : base(false)
        {
        }

        /// <summary>
        /// Only stores the reference; calling it again replaces the earlier data and raises no
        /// change notification.
        /// </summary>
        public virtual void Initialize(CompareDocumentsData compareDocumentsData)
        {
            this.compareDocumentsData = compareDocumentsData;
        }

        protected override BitmapSource CreateImage(bool smallIcon)
        {
            // Returns null for every size, so this entry has no image.
            return null;
        }

        public override string Id
        {
            get
            {
                return ID;
            }
        }

        public override string Name
        {
            get
            {
                return Resources.ComparedDocumentsItemName;
            }
        }

        public CompareDocumentsData CompareDocumentsData
        {
            get
            {
                return compareDocumentsData;
            }
        }
    }
}
