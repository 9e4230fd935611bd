/*
 * Drives a workspace node in the folder tree. It takes its name and id from the workspace's stat,
 * shows the workspace icon, and loads children by asking the sync client for the workspace
 * content. Each returned item becomes a child node through the factory. When the node is added to
 * synchronization with no existing operation, it may first show a warning dialog. That dialog's
 * do-not-show-again callback stores a per-user setting, and the add then continues in the base
 * class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;

using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Properties;
using ZentaNor.SyncClient.ViewModels.Factories;
using ZentaNor.SyncClient.Views;
using IUserSettingsAdapter = ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity.IUserSettingsAdapter;

namespace ZentaNor.SyncClient.ViewModels.FolderTreeNode
{
	public class FolderTreeWorkspaceNodeViewModel : FolderTreeSynchronizableNodeViewModelBase
	{
		private readonly INdContainerImageProvider  ndContainerImageProvider;
		private readonly INdSyncClient              ndSyncClient;
		private readonly IUserSettingsAdapter       userSettingsAdapter;
		private readonly IActionLogger              actionLogger;

		public FolderTreeWorkspaceNodeViewModel(
			IFolderTreeNodeViewModelFactory folderTreeNodeViewModelFactory,
			IDialogFactory dialogFactory,
			IExceptionLogger exceptionLogger,
			ISyncContainerOperationsAdapter syncContainerOperationAdapter,
			INdSyncClient ndSyncClient,
			INdContainerImageProvider ndContainerImageProvider,
			IUserSettingsAdapter userSettingsAdapter,
			IActionLogger actionLogger)
			: base(folderTreeNodeViewModelFactory, dialogFactory, exceptionLogger, syncContainerOperationAdapter, actionLogger)
		{
			this.ndContainerImageProvider = ndContainerImageProvider;
			this.ndSyncClient = ndSyncClient;
			this.userSettingsAdapter = userSettingsAdapter;
			this.actionLogger = actionLogger;
		}

		public override BitmapSource Icon
		{
			get { return ndContainerImageProvider.GetImage(NdSyncContainerType.Workspace, true); }
		}

		/// <summary>
		/// Id holds the envelope, which GetContent later sends to the sync client to fetch this
		/// workspace's items.
		/// </summary>
		public FolderTreeWorkspaceNodeViewModel Initialize(FolderTreeNodeViewModelBase parentFolderTreeNodeViewModel, NdDocumentStat workspaceInformation)
		{
			Name = workspaceInformation.Name;
			Id = workspaceInformation.Envelope;

			Initialize(parentFolderTreeNodeViewModel);

			return this;
		}

		protected override OperationResult<ICollection<FolderTreeNodeViewModelBase>> GetContent()
		{
			// The result is mapped by ContinueWith. Each item's envelope decides its child node
			// type in the factory, so an item of an unsupported type makes the factory throw
			// ArgumentException.
			return ndSyncClient.GetWorkspaceContent(Id)
				.ContinueWith(content =>  ToSelectionTreeItemViewModel(content.Results));
		}


		protected override void AddContainerToSynchronization(SyncContainerOperation syncContainerOperation)
		{
			// The warning is considered only when no operation is passed; a non-null operation
			// goes straight to the base call.
			if (syncContainerOperation == null)
			{
				var shouldDisplaySyncWarning = this.CheckIfWorkspaceSyncWarningShouldBeShown();

				if (shouldDisplaySyncWarning)
				{
					var syncMessageBoxViewModel = new NdSyncMessageBoxViewModel(
						Resources.WorkspaceSynchronizationWarningMessage,
						Resources.NdSyncMessageBoxCaption,
						MessageBoxButton.OK,
						MessageBoxImage.Asterisk,
						ExceptionLogger,
						actionLogger,
						this.DoNotShowAgainWorkspaceSynchronizationWarningNotification,
						null,
						false);

					// The dialog result is not checked, so the base call below runs whether or not
					// the warning was shown.
					DialogFactory.ShowDialog<NdSyncMessageBox>(syncMessageBoxViewModel, true);
				}
			}

			base.AddContainerToSynchronization(syncContainerOperation);
		}

		private bool CheckIfWorkspaceSyncWarningShouldBeShown()
		{
			try
			{
				// The setting is looked up per user through UserId, so each user has a separate
				// choice.
				return userSettingsAdapter.ShouldShowWorkspaceSyncWarning(UserId);
			}
			catch (Exception ex)
			{
				ExceptionLogger.Handle(ex);
				// If the setting cannot be read, the error is logged and the warning is shown
				// anyway.
				return true;
			}
		}

		private void DoNotShowAgainWorkspaceSynchronizationWarningNotification()
		{
			try
			{
				// This runs as the dialog's do-not-show-again callback and turns the warning off
				// for this user.
				userSettingsAdapter.SetShowWorkspaceSyncWarning(UserId, false);
			}
			catch (Exception ex)
			{
				// A failed write is logged and swallowed, so the warning will appear again on the
				// next add.
				ExceptionLogger.Handle(ex);
			}
		}

		private ICollection<FolderTreeNodeViewModelBase> ToSelectionTreeItemViewModel(IEnumerable<NdDocumentStat> content)
		{
			// ToList builds every child node at once, rather than deferring creation until the
			// list is enumerated.
			return content
				.Select(info => FolderTreeNodeViewModelFactory.CreateFolderTreeNodeViewModel(this, info))
				.ToList();
		}
	}
}
