/*
 * Represents a single file in the tree. It never has children: GetChildrenModels throws, and
 * IsContainer is false. Its icon comes from the file extension, and a checkout badge comes from
 * the document state provider. The attached EntryNameViewModel is seeded from the model, and each
 * finished rename is written back into Model.Name. AssignAttributeValues must run with at least
 * one id before ProfileAttributeToProvide is read. That property then returns the stored attribute
 * values in turn, one per read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;
using Microsoft.Practices.Unity;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Common.Interfaces;
using ZentaNor.Client.Common.Models;
using ZentaNor.Client.Presentation.Tools;

namespace ZentaNor.Client.Presentation.ViewModels
{
    public class FileItemViewModel : ItemViewModel
    {
        private const string STRING_REPRESENTATION = "File {0}{1} DateModified{2} DocumentId {3}";
        private const string VERSIONS = "Versions{0}";
        private readonly Lazy<string> typeDescription;
        private readonly IDocumentStateImageProvider documentStateImageProvider;
        private int profileAttributeIndexToProvide;
        private readonly EntryNameViewModel entryNameViewModel;

        public FileItemViewModel(IUnityContainer container, StorageItemInfo model, ItemViewModel parent, 
                                 IDocumentStateImageProvider documentStateImageProvider, INdFileExplorerAdapter adapter,
                                 EntryNameViewModel entryNameViewModel)
            : base(container, adapter, model, parent, false)
        {
            // The description is computed from FileName on the first FileType read and cached
            // after that, so Model must be set by then.
            typeDescription = new Lazy<string>(() => FileSystemInfoProvider.GetTypeDescription(FileName, false));
            this.documentStateImageProvider = documentStateImageProvider;
            ProfileAttributeShorts = new Dictionary<int, ProfileAttributeShort>();
            profileAttributeIndexToProvide = 0;
            this.entryNameViewModel = entryNameViewModel;
            // The null-conditional calls let the entry-name view model be seeded even when no
            // model is given.
            entryNameViewModel.Initialize(model?.Id);
            entryNameViewModel.UpdateOriginalName(model?.Name);
            // When a rename finishes, the accepted name is copied into the model, but only if a
            // model exists.
            entryNameViewModel.RenamingFinishedCommand.Subscribe(viewModel =>
            {
                if (Model != null)
                {
                    Model.Name = viewModel.OriginalName;
                }
            });
        }

        protected override System.Threading.Tasks.Task<List<StorageItemInfo>> GetChildrenModels(bool includeNonContainerItems,
                                                                                                 string operationId)
        {
            // A file has no children, so asking for them throws NotSupportedException.
            throw new NotSupportedException();
        }
        protected override BitmapSource CreateImage(bool smallIcon)
        {
            return ExtensionImageProvider.GetImage(Model.Extension, smallIcon);
        }

        protected override BitmapSource CreateCheckoutImage()
        {
            if (Model.IsCheckedOut)
            {
                // The badge shows whether the current user or someone else holds the checkout.
                // When the file is not checked out, there is no badge (null).
                return documentStateImageProvider.GetImage(Model.SelfCheckedout ? DocumentState.CheckedOutBySelf : DocumentState.CheckedOutByOther);
            }
            return null;
        }

        public override bool IsContainer => false;
        public override bool ShowVersions => true;
        public string FileName => Model.FileName;
        public string FileType => typeDescription.Value;
        public DateTime? LastModified => Model.LastModified;
        public override bool IsRenameAllowed => Model != null;
        public EntryNameViewModel EntryNameViewModel => entryNameViewModel;
        public Dictionary<int, ProfileAttributeShort> ProfileAttributeShorts { get; set; }
        public string ProfileAttributeToProvide
        {
            get
            {
                int temp = profileAttributeIndexToProvide;
                // This advances the cursor cyclically, wrapping to 0 after the last entry. With 3
                // entries, successive reads return the values at indices 0, 1, 2, 0, and so on.
                // With no entries, ElementAt(0) throws.
                profileAttributeIndexToProvide = profileAttributeIndexToProvide == ProfileAttributeShorts.Count - 1 ? 
                                                       profileAttributeIndexToProvide = 0 : ++profileAttributeIndexToProvide;
                return ProfileAttributeShorts.ElementAt(temp).Value.GetStringAttributeValue();
            }
        }

        public void AssignAttributeValues(IEnumerable<int> attributeIds)
        {
            // Both the dictionary and the rotation cursor are reset, so the next
            // ProfileAttributeToProvide read starts again with the first requested id.
            ProfileAttributeShorts.Clear();
            profileAttributeIndexToProvide = 0;
            foreach (int expectedId in attributeIds)
            {
                // Each requested id is matched against the model's attribute list. If there is no
                // match, an empty ProfileAttributeShort takes its place, so every id gets an
                // entry. SingleOrDefault throws if the model holds two attributes with that id,
                // and Add throws if attributeIds repeats an id.
                ProfileAttributeShort attributeShortModel =
                    Model.ProfileAttributesShort.NullCheck(attributes => attributes.SingleOrDefault(attribute => attribute.Id == expectedId))
                    ?? new ProfileAttributeShort();
                ProfileAttributeShorts.Add(expectedId, attributeShortModel);
            }
        }

        /// <summary>
        /// ShowVersions is always true here, so the versions part is always included. For example,
        /// "a.txt" with 3 versions gives "File a.txtVersions3 DateModified… DocumentId …".
        /// </summary>
        public override string ToString() => string.Format(STRING_REPRESENTATION,
                                                           FileName,
                                                           ShowVersions ? string.Format(VERSIONS, VersionsCount) : string.Empty,
                                                           Model.LastModified,
                                                           Model.Identifier);
    }
};
