/*
 * Presents one NdItem in the item lists, deriving icon, overlay, context menu and navigation from
 * the wrapped model. Initialize must run first: it stores the item, copies its identity and dates
 * into the overridable properties and, for items not synchronized locally, builds a fixed
 * two-entry context menu. Synchronized items ask the context menu provider on each read instead,
 * and NavigateToItem opens the local folder for them or the item's web link otherwise. Status,
 * IsDeleted and IsSyncedWithError are constants, so the item always shows as synced without
 * errors.
 */
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Models;
using ZentaNor.SyncClient.Common.Properties;
using ZentaNor.SyncClient.Infrastructure;
using ZentaNor.SyncClient.Infrastructure.AbstractEntity;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;

namespace ZentaNor.SyncClient.ViewModels
{
    public sealed class NdItemViewModel : NdItemViewModelBase
    {
        private readonly INdSyncProcessesHelper processesHelper;
        private readonly INdSyncContextMenuProvider ndSyncContextMenuProvider;
        private readonly INdSyncContextMenuHandler ndSyncContextMenuHandler;
        private readonly INdLinkProvider ndLinkProvider;
        private readonly IOverlayIconManager overlayIconManager;
        private readonly INdContainerImageProvider ndContainerImageProvider;
        private readonly IEnvelopeIdToNdSyncContainerTypeConverter envelopeIdToNdSyncContainerTypeConverter;

        /// <summary>
        /// Set by Initialize; every member that reads it, apart from GetParentContainerFullPath,
        /// assumes Initialize has run.
        /// </summary>
        private NdItem ndItem;

        /// <summary>
        /// Stays empty until Initialize builds it for unsynchronized items; synchronized items
        /// never read it.
        /// </summary>
        private NdSyncContextMenuItem[] notSynchronizedNdItemContextMenuItems = new NdSyncContextMenuItem[0];

        public NdItemViewModel(
            INdSyncProcessesHelper processesHelper,
            INdSyncContextMenuProvider ndSyncContextMenuProvider,
            INdSyncContextMenuHandler ndSyncContextMenuHandler,
            IExceptionLogger exceptionLogger,
            INdLinkProvider ndLinkProvider,
            IOverlayIconManager overlayIconManager,
            INdContainerImageProvider ndContainerImageProvider,
            IEnvelopeIdToNdSyncContainerTypeConverter envelopeIdToNdSyncContainerTypeConverter)
            : base(exceptionLogger)
        {
            this.processesHelper = processesHelper;
            this.ndSyncContextMenuProvider = ndSyncContextMenuProvider;
            this.ndSyncContextMenuHandler = ndSyncContextMenuHandler;
            this.ndLinkProvider = ndLinkProvider;
            this.overlayIconManager = overlayIconManager;
            this.ndContainerImageProvider = ndContainerImageProvider;
            this.envelopeIdToNdSyncContainerTypeConverter = envelopeIdToNdSyncContainerTypeConverter;
        }

        public override BitmapSource IconImage
        {
            get
            {
                // Documents get the icon for their extension, and containers get an icon by
                // container type resolved from the envelope id.
                if (ndItem.IsDocument)
                {
                    return ExtensionImageProvider.GetImage(ndItem.Extension, false);
                }

                var type = envelopeIdToNdSyncContainerTypeConverter.GetNdSyncContainerType(ndItem.EnvelopeId);
                return ndContainerImageProvider.GetImage(type, false);
            }
        }

        /// <summary>
        /// The overlay is looked up per item and parent container pair.
        /// </summary>
        public override OverlayIconType OverlayIconType => overlayIconManager.GetOverlayIconType(EnvelopeId, ParentContainerId);

        public override string Name { get; set; }

        public override string Extension { get; set; }

        public override string EnvelopeId { get; set; }

        public string ParentContainerId => ndItem.ParentContainerEnvelopeId;

        public override string Identifier { get; set; }

        public override DateTime LastModifiedDateUtc { get; set; }

        public override DateTime LastUpdatedTimeUtc { get; set; }

        public override bool IsDocument => ndItem.IsDocument;

        public override bool IsSynchronized => ndItem.IsSynchronized;

        public override bool IsLinked { get; set; }

        public override string Status => RecentlySyncedDocumentStatus.Synced.ToString();

        public override bool IsDeleted => false;

        public override bool IsSyncedWithError => false;

        public override IEnumerable<System.Windows.Controls.MenuItem> ContextMenuItems
        {
            get
            {
                // Synchronized items get a menu fetched afresh from the provider on every read,
                // while others reuse the list built in Initialize. The Select is lazy, so new
                // MenuItem objects are created each time the result is enumerated.
                IEnumerable<NdSyncContextMenuItem> contextMenuItems = IsSynchronized
                    ? ndSyncContextMenuProvider.GetContextMenuItems(EnvelopeId, ParentContainerId, ndItem.UserId)
                    : notSynchronizedNdItemContextMenuItems;

                return contextMenuItems.Select(ndSyncContextMenuItem => ToContextMenuItem(ndSyncContextMenuItem, ndSyncContextMenuHandler));
            }
        }

        public NdItemViewModel Initialize(NdItem ndItem)
        {
            this.ndItem = ndItem;

            Name = ndItem.Name;
            Extension = ndItem.Extension;
            EnvelopeId = ndItem.EnvelopeId;
            Identifier = ndItem.Identifier;
            LastModifiedDateUtc = ndItem.LastModifiedDate;
            // NdItem supplies no separate update time, so the modification date also serves as the
            // update time that groups filter and sort on.
            LastUpdatedTimeUtc = LastModifiedDateUtc;
            // Items built from an NdItem are always treated as linked.
            IsLinked = true;

            // IsSynchronized reads the item stored above, so this check must follow that
            // assignment.
            if (IsSynchronized == false)
            {
                CreateContextMenuForNotSynchronizedNdItem();
            }

            return this;
        }

        private void CreateContextMenuForNotSynchronizedNdItem()
        {
            // Snapshot taken at Initialize time and handed to the menu actions; both the local and
            // the remote name are set to FullName.
            var item = new SyncItem
            {
                EnvelopeId = EnvelopeId,
                Identifier = Identifier,
                ParentContainerEnvelopeId = ParentContainerId,
                LocalName = FullName,
                NdName = FullName,
                LastModifiedDateUtc = LastModifiedDateUtc
            };

            // Two entries, one to get the item's link and one to open it in the web inline viewer,
            // both flagged true and bound to the same snapshot.
            notSynchronizedNdItemContextMenuItems = new[]
            {
                new NdSyncContextMenuItem(Resources.GetLinkMenuItemCaption, NdSyncContextMenuActionType.GetItemLink, true, new[] { item }),
                new NdSyncContextMenuItem(
                    Resources.ShowDocumentUsingInlineViewerOnTheWebMenuItemCaption,
                    NdSyncContextMenuActionType.ShowDocumentUsingInlineViewerOnWeb,
                    true,
                    new[] { item })
            };
        }

        protected override void NavigateToItem()
        {
            if (IsSynchronized)
            {
                // Synchronized items open in their local folder with the document selected.
                processesHelper.OpenFolderWithSelectedFile(ndItem.PathToDocument);

                return;
            }

            // Otherwise the item opens through its web link, built from Identifier rather than
            // EnvelopeId; StartProcess is reached through the IProcessesHelper interface.
            var link = ndLinkProvider.GetItemLink(ndItem.Identifier);
            ((IProcessesHelper)processesHelper).StartProcess(link);
        }

        protected override string GetParentContainerFullPath()
        {
            // Returns an empty string when Initialize has not run or the item has no local path; a
            // path ending in \A\b.txt yields the folder ending in \A.
            var fullPath = ndItem?.PathToDocument;

            return string.IsNullOrWhiteSpace(fullPath) == false ? Path.GetDirectoryName(fullPath) : string.Empty;
        }
    }
}
