/*
 * Shows one recently synced document in the UI, filled from a stored RecentlySyncedDocument
 * record. Initialize sets the identity fields once and then calls Update, which later refreshes
 * name, extension, times, link flag, status and modification source from a newer record. Status
 * and modification source are held in plain fields, so Update raises change notices for the
 * properties derived from them. The context menu and the parent-folder lookup both need the userId
 * captured in Initialize, so Initialize must run before either is used. The parent-folder lookup
 * queries the injected storage under a lock, and Dispose disposes that storage.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Microsoft.AppCenter.Crashes;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.DbSetExtensions;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Models;
using ZentaNor.SyncClient.Properties;
using ReactiveUI;
using IEnvironmentHelper = ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity.IEnvironmentHelper;

namespace ZentaNor.SyncClient.ViewModels
{
    public class RecentlySyncedDocumentViewModel : NdItemViewModelBase, IDisposable
    {
        private readonly object lockObject = new object();

        private readonly IEnvironmentHelper environmentHelper;
        private readonly INdSyncContextMenuProvider ndSyncContextMenuProvider;
        private readonly INdSyncContextMenuHandler ndSyncContextMenuHandler;
        private readonly INdSyncStorage ndSyncStorage;
        private readonly IPathHelper pathHelper;
        private readonly INdSyncProcessesHelper processesHelper;
        private string userId;
        private string documentName;
        private string documentExtension;
        private string documentEnvelopeId;
        private string documentIdentifier;
        private string documentParentContainerEnvelopeId;
        private RecentlySyncedDocumentStatus documentStatus;
        private ModificationSourceEntity documentModificationSource;
        private long lastModifiedUtcTicks;
        private long lastUpdatedUtcTicks;
        private bool isLinked;

        private BitmapSource documentIconImage;

        /// <summary>
        /// Only documents in these states show the combined "status plus source" text; any other
        /// status shows the status part alone.
        /// </summary>
        private static readonly RecentlySyncedDocumentStatus[] statusesForWhichTrackModificationSource =
        {
            RecentlySyncedDocumentStatus.Synced,
            RecentlySyncedDocumentStatus.ErrorSyncing,
            RecentlySyncedDocumentStatus.Deleted
        };

        public RecentlySyncedDocumentViewModel(IEnvironmentHelper environmentHelper,
            INdSyncContextMenuProvider ndSyncContextMenuProvider, INdSyncContextMenuHandler ndSyncContextMenuHandler,
            INdSyncStorage ndSyncStorage, IPathHelper pathHelper, INdSyncProcessesHelper processesHelper,
            IExceptionLogger exceptionLogger) : base(exceptionLogger)
        {
            this.environmentHelper = environmentHelper;
            this.ndSyncContextMenuProvider = ndSyncContextMenuProvider;
            this.ndSyncContextMenuHandler = ndSyncContextMenuHandler;
            this.ndSyncStorage = ndSyncStorage;
            this.pathHelper = pathHelper;
            this.processesHelper = processesHelper;
        }

        public override string EnvelopeId
        {
            get => documentEnvelopeId;
            set => this.RaiseAndSetIfChanged(ref documentEnvelopeId, value);
        }

        public override string Identifier
        {
            get => documentIdentifier;
            set => this.RaiseAndSetIfChanged(ref documentIdentifier, value);
        }

        /// <summary>
        /// Stored as ticks, so the Kind of an assigned DateTime is dropped and the getter always
        /// reports it as Utc.
        /// </summary>
        public override DateTime LastModifiedDateUtc
        {
            get => new DateTime(lastModifiedUtcTicks, DateTimeKind.Utc);
            set => this.RaiseAndSetIfChanged(ref lastModifiedUtcTicks, value.Ticks);
        }

        public override DateTime LastUpdatedTimeUtc
        {
            get => new DateTime(lastUpdatedUtcTicks, DateTimeKind.Utc);
            set => this.RaiseAndSetIfChanged(ref lastUpdatedUtcTicks, value.Ticks);
        }

        public override bool IsSynchronized => true;

        public override bool IsDocument => true;

        public override string Name
        {
            get => documentName;
            set => this.RaiseAndSetIfChanged(ref documentName, value);
        }

        public override string Extension
        {
            get => documentExtension;
            set
            {
                // Path.GetExtension in Update yields values such as ".pdf", which the helper
                // reduces to "pdf" before it is stored and used for the icon lookup.
                var normalizedExtension = environmentHelper.GetFileExtensionWithoutLeadingDot(value);

                this.RaiseAndSetIfChanged(ref documentExtension, normalizedExtension);

                // The icon is looked up again and IconImage is notified on every assignment, even
                // when the extension did not change.
                documentIconImage =
                    ExtensionImageProvider.GetImage(documentExtension, false);

                this.RaisePropertyChanged(nameof(IconImage));
            }
        }

        public string ParentContainerEnvelopeId
        {
            get => documentParentContainerEnvelopeId;
            set => this.RaiseAndSetIfChanged(ref documentParentContainerEnvelopeId, value);
        }

        public override bool IsDeleted => documentStatus == RecentlySyncedDocumentStatus.Deleted;
        public override bool IsSyncedWithError => documentStatus == RecentlySyncedDocumentStatus.ErrorSyncing;

        public override string Status => GetStatusRepresentation();


        public override bool IsLinked
        {
            get => isLinked;
            set => this.RaiseAndSetIfChanged(ref isLinked, value);
        }

        public override BitmapSource IconImage => documentIconImage;

        public override OverlayIconType OverlayIconType => OverlayIconType.Synced;

        public override IEnumerable<MenuItem> ContextMenuItems
        {
            get
            {
                // Deleted documents get an empty menu; otherwise items are built from the provider
                // on each read, mapped lazily through Select.
                if (!IsDeleted)
                {
                    return ndSyncContextMenuProvider.GetContextMenuItems(EnvelopeId, ParentContainerEnvelopeId,
                        userId)
                        .Select(ndSyncContextMenuItem =>
                            ToContextMenuItem(ndSyncContextMenuItem, ndSyncContextMenuHandler));
                }

                return Enumerable.Empty<MenuItem>();
            }
        }

        public RecentlySyncedDocumentStatus DocumentStatus => documentStatus;

        /// <summary>
        /// Returns this so creation and initialization can be chained; userId is set only here.
        /// </summary>
        public RecentlySyncedDocumentViewModel Initialize(RecentlySyncedDocument recentlySyncedDocument)
        {
            userId = recentlySyncedDocument.UserId;
            EnvelopeId = recentlySyncedDocument.EnvelopeId;
            Identifier = recentlySyncedDocument.Identifier;
            Update(recentlySyncedDocument);

            return this;
        }

        public void Update(RecentlySyncedDocument updateRecentlySyncedDocument)
        {
            ParentContainerEnvelopeId = updateRecentlySyncedDocument.ParentContainerEnvelopeId;

            // The display name comes from LocalName while the extension comes from NdName, so the
            // two parts can come from different names.
            Name = Path.GetFileNameWithoutExtension(updateRecentlySyncedDocument.LocalName);
            Extension = Path.GetExtension(updateRecentlySyncedDocument.NdName);
            LastModifiedDateUtc = new DateTime(updateRecentlySyncedDocument.LastModifiedUtcTicks,
                DateTimeKind.Utc);
            LastUpdatedTimeUtc = new DateTime(updateRecentlySyncedDocument.LastUpdatedUtcTicks, DateTimeKind.Utc);
            IsLinked = updateRecentlySyncedDocument.IsLinked;

            // These fields are written directly, bypassing change notification, so the three
            // derived properties below are raised by hand.
            documentStatus = updateRecentlySyncedDocument.Status;
            documentModificationSource = updateRecentlySyncedDocument.ModificationSource;

            this.RaisePropertyChanged(nameof(IsDeleted));
            this.RaisePropertyChanged(nameof(IsSyncedWithError));
            this.RaisePropertyChanged(nameof(Status));
        }

        /// <summary>
        /// Example: Deleted with PullSync gives the "unsynced by server" text; Synced with any
        /// other source gives the format string filled with "Synced" and the computer caption; any
        /// status outside the array gives just GetStatusPart().
        /// </summary>
        private string GetStatusRepresentation()
        {
            if (!statusesForWhichTrackModificationSource.Contains(documentStatus))
            {
                return GetStatusPart();
            }

            return CheckIfDeletedByServer()
                ? Resources.UnsyncedByServerStatus
                : string.Format(Resources.ExtendedRecentlySyncedDocumentStatusStringFormat, GetStatusPart(),
                    GetModificationSourcePart());

            bool CheckIfDeletedByServer()
            {
                return documentStatus == RecentlySyncedDocumentStatus.Deleted &&
                       documentModificationSource == ModificationSourceEntity.PullSync;
            }
        }

        private string GetStatusPart()
        {
            // ErrorSyncing uses a resource string; every other status shows its enum name.
            return documentStatus == RecentlySyncedDocumentStatus.ErrorSyncing
                ? Resources.ErrorSyncingStatus
                : documentStatus.ToString();
        }

        private string GetModificationSourcePart()
        {
            // Any source other than PullSync is shown as coming from this computer.
            return documentModificationSource != ModificationSourceEntity.PullSync
                ? Resources.ComputerSourceCaption
                : Resources.ServerSourceCaption;
        }

        protected override void NavigateToItem()
        {
            var parentContainerFullPath = GetParentContainerFullPath();
            // An empty path means the parent container was not found in storage; a path whose
            // folder no longer exists on disk is also skipped.
            if (string.IsNullOrWhiteSpace(parentContainerFullPath) || !pathHelper.DirectoryExists(parentContainerFullPath))
            {
                return;
            }

            processesHelper.OpenFolderWithSelectedFile(Path.Combine(parentContainerFullPath, FullName));
        }

        protected override string GetParentContainerFullPath()
        {
            SyncItem parentContainer;
            // Serializes queries on the shared storage object for this instance.
            lock (lockObject)
            {
                // AsNoTracking keeps the storage context from tracking the loaded item; if several
                // items match, the first one is taken.
                parentContainer = ndSyncStorage.SyncItems.GetSynchronizedItemsByEnvelopeId(ParentContainerEnvelopeId, userId)
                    .AsNoTracking().FirstOrDefault();
            }

            if (parentContainer is null)
            {
                // Callers treat an empty string as "no parent folder".
                return string.Empty;
            }

            return pathHelper.GetFileSystemFullPath(parentContainer.RelativePath);
        }

        public void Dispose()
        {
            ((IDisposable)ndSyncStorage).Dispose();
        }
    }
}
