/*
 * Presents one file in a directory listing. It provides an icon chosen by extension, a status
 * badge for the locked or checked-out state, version figures, profile attributes and a rename
 * sub-view-model. Initialize must run once after construction. It sets the model through the base
 * class, builds the attribute lookup and wires renaming so that a finished rename writes the new
 * name back to the model. RefreshStatusImage can be called later to update the badge after the
 * model's lock or checkout state changes.
 */
using System;
using System.Linq;
using System.Windows.Media.Imaging;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.ViewModels.Renaming;
using ZentaNor.Rest.Contracts.Models.V2;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels.ItemContent.DirectoryContent
{
    public class FileItemViewModel : DirectoryContentItemViewModel
    {
        private const string STRING_REPRESENTATION = "File {0}{1} DateModified{2} DocumentId {3}";
        private const string VERSIONS = "Versions{0}";

        private readonly Lazy<string> typeDescription;
        private readonly IDocumentStateImageProvider documentStateImageProvider;
        private BitmapSource itemStatusImage;

        public FileItemViewModel(IDocumentStateImageProvider documentStateImageProvider)
        {
            // The description depends only on the model's extension and is computed once, on first
            // read of FileType. A null model gives the description for an empty name.
            typeDescription = new Lazy<string>(() => FileSystemInfoProvider.GetTypeDescription(Model == null ? string.Empty : "ExampleName." + Model.Extension));
            this.documentStateImageProvider = documentStateImageProvider;
        }

        public void Initialize(Common.Contracts.Models.StorageItemInfo model, DocumentNameViewModel entryNameViewModel)
        {
            Initialize(model);
            // A locked file takes priority over a checked-out one, and SelfCheckedout picks a
            // separate badge from other checkouts.
            if (Model?.IsLocked == true)
            {
                itemStatusImage = documentStateImageProvider.GetImage(DocumentState.DocumentLocked);
            }
            else if (Model?.IsCheckedOut == true)
            {
                itemStatusImage = documentStateImageProvider.GetImage(Model.SelfCheckedout
                                          ? DocumentState.SelfCheckedOut
                                          : DocumentState.CheckedOut);
            }

            // Attributes are keyed by Id, and ToDictionary throws if two attributes share an id. A
            // null model or a null list gives an empty dictionary.
            ProfileAttributeShorts = model?.ProfileAttributesShort?.ToDictionary(attribute => attribute.Id)
                                     ?? new System.Collections.Generic.Dictionary<int, Common.Contracts.Models.ProfileAttributeShort>();
            // True only when the attachment list exists and has at least one entry.
            HasAttachments = model?.EmailInformation?.Attachments?.Any() == true;

            EntryNameViewModel = entryNameViewModel;
            // entryNameViewModel is used without a null check, so callers must pass an instance.
            EntryNameViewModel.Initialize(model?.Id);
            EntryNameViewModel.UpdateOriginalName(model?.Name);
            // Both the name view model and its rename subscription are disposed together with this
            // item.
            EntryNameViewModel.DisposeWith(this);
            EntryNameViewModel.RenamingFinishedCommand.Subscribe(viewModel =>
            {
                if (Model != null)
                {
                    Model.Name = viewModel.OriginalName;
                }
            }).DisposeWith(this);
            // Repeats the badge choice through the property setter, which raises change
            // notification and clears the badge when the file is neither locked nor checked out.
            RefreshStatusImage();
        }

        public void RefreshStatusImage()
        {
            if (Model?.IsLocked == true)
            {
                ItemStatusImage = documentStateImageProvider.GetImage(DocumentState.DocumentLocked);
            }
            else if (Model?.IsCheckedOut == true)
            {
                ItemStatusImage = documentStateImageProvider.GetImage(Model.SelfCheckedout
                                          ? DocumentState.SelfCheckedOut
                                          : DocumentState.CheckedOut);
            }
            else
                ItemStatusImage = null;
        }

        /// <summary>
        /// Image and LargeImage read Model.Extension directly, so they need a non-null model.
        /// </summary>
        public override BitmapSource Image => ExtensionImageProvider.GetImage(Model.Extension);

        public override BitmapSource LargeImage => ExtensionImageProvider.GetImage(Model.Extension, false);

        public override BitmapSource ItemStatusImage
        {
            get => itemStatusImage;
            set => this.RaiseAndSetIfChanged(ref itemStatusImage, value);
        }

        public override bool IsContainer => false;
        public override bool ShowVersions => true;
        /// <summary>
        /// A missing model gives version 0, a count of 0 and an empty label.
        /// </summary>
        public int Version => Model?.Version ?? 0;
        public int VersionsCount => Model?.VersionsCount ?? 0;
        public string OfficialVersionLabel => Model?.VersionLabel ?? string.Empty;

        public string FileName => Model?.FileName;
        public string FileType => typeDescription.Value;
        public DateTime? LastModified => Model?.LastModified;
        public bool IsRenameAllowed => Model != null;

        public DocumentNameViewModel EntryNameViewModel { get; private set; }
        public System.Collections.Generic.Dictionary<int, Common.Contracts.Models.ProfileAttributeShort> ProfileAttributeShorts { get; set; }

        public override string ToString()
        {
            var versions = ShowVersions ? string.Format(VERSIONS, VersionsCount) : string.Empty;
            // For example, report.docx with 3 versions gives "File report.docxVersions3
            // DateModified<date> DocumentId <id>", with no space before Versions. Model must be
            // non-null here.
            return string.Format(STRING_REPRESENTATION, FileName, versions, Model.LastModified, Model.Identifier);
        }
    }
}
