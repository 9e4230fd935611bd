/*
 * Represents the current document in the tree. Initialize stores its DocumentEchoInfo and a
 * save-type flag, while callers set CurrentDocumentInfo separately. The shown name starts as the
 * localized current-document title until SetName changes it.
 */
using System.Windows.Media.Imaging;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Presentation.Properties;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation
{
    public class CurrentDocumentItemViewModel : ItemViewModel
    {
        private const string ID = "CurrentDocument";

        private DocumentEchoInfo documentEchoInfo;

        /// <summary>
        /// Backing field for Name, set from the resource so the entry has a caption before SetName
        /// is ever called.
        /// </summary>
        private string name = Resources.CurrentDocumentTitle;

        public CurrentDocumentItemViewModel()
            : base(false)
        {
        }

        public virtual void Initialize(DocumentEchoInfo documentEchoInfo, bool ignoreDocumentExtensionForSaveType)
        {
            this.documentEchoInfo = documentEchoInfo;
            IgnoreDocumentExtensionForSaveType = ignoreDocumentExtensionForSaveType;
        }

        protected override BitmapSource CreateImage(bool smallIcon)
        {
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
                return name;
            }
        }

        public void SetName(string value)
        {
            // Name has no setter, so the change is raised under nameof(Name). Without it, the
            // notification would carry the caller name SetName and bindings to Name would not
            // refresh. Setting the same text again raises nothing.
            this.RaiseAndSetIfChanged(ref name, value, nameof(Name));
        }

        public DocumentEchoInfo CurrentDocumentEchoInfo
        {
            get
            {
                return documentEchoInfo;
            }
        }

        public DocumentInfo CurrentDocumentInfo { get; set; }

        public bool IgnoreDocumentExtensionForSaveType { get; set; }
    }
}
