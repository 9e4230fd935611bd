/*
 * Converts stored entities (cabinets, sync status, service users, hosts, SMTP settings,
 * credentials) into dashboard models, and copies REST DTO fields onto stored cabinet, document
 * version and attachment entities. Most model mappings return null for a null input, so callers
 * can chain them; the credentials mapping has no such guard. The UpdateFromRest methods write onto
 * the entity they are given and stamp UpdatedUtc with the current UTC time. Together, these
 * mappings let the dashboard and the sync code share conversions without touching the persistence
 * types directly.
 */
using System;
using System.Collections.Generic;
using EnsureThat;
using MailKit.Security;
using ZentaNor.LDService.Common.Annotations;
using ZentaNor.LDService.Common.Enums;
using ZentaNor.LDService.Common.Models;
using ZentaNor.LDService.Dashboard.Models;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models;
using ZentaNor.LDService.SyncService.Properties;
using ZentaNor.Rest.Client.DTO;

namespace ZentaNor.LDService.SyncService.Dashboard
{
	public static class ModelsExtensions
	{
		/// <summary>
		/// Repository and Settings are read without null checks, so they must be loaded whenever
		/// cabinet is non-null. The job counts come from the caller because the entity does not
		/// carry them. A null CustomFilter is replaced by FilterModel.Default, so the model always
		/// has a filter.
		/// </summary>
		public static CabinetModel ToDashboardModel([CanBeNull] this Cabinet cabinet, int runningJobsCount, int failedJobsCount)
		{
			if(cabinet == null)
			{
				return null;
			}
			return new CabinetModel()
			{
				Id = cabinet.Id,
				Name = cabinet.Name,
				RepositoryId = cabinet.RepositoryId,
				RepositoryName = cabinet.Repository.Name,
				IsRepositoryEnabled = cabinet.Repository.IsEnabled,
				IsSynchronizationPaused = cabinet.Settings.IsSynchronizationPaused,
				IsDeleting = cabinet.IsDeleting,
				IsRemoved = cabinet.IsRemoved,
				CabinetSyncStatus = ToDashboardModel(cabinet.SyncStatus),
				CredentialsId = cabinet.CredentialsId,
				UpdatedUtc = cabinet.UpdatedUtc,
				StorageLocation = cabinet.Settings.StorageLocation,
				CustomFilter = cabinet.Settings.CustomFilter ?? FilterModel.Default,
				UseGlobalFilter = cabinet.Settings.UseGlobalFilter,
				RunningJobsCount = runningJobsCount,
				FailedJobsCount = failedJobsCount
			};
		}

		/// <summary>
		/// Called from the cabinet mapping; a cabinet with no sync status yields a model whose
		/// CabinetSyncStatus is null.
		/// </summary>
		public static CabinetSyncStatusModel ToDashboardModel([CanBeNull] this CabinetSyncStatus syncStatus)
		{
			if(syncStatus == null)
			{
				return null;
			}
			return new CabinetSyncStatusModel
			{
				Id = syncStatus.Id,
				CabinetId = syncStatus.CabinetId,
				SyncJobStartedUtc = syncStatus.SyncJobStartedUtc,
				SyncJobFinishedUtc = syncStatus.SyncJobFinishedUtc,
				SynchronizeDocumentJobsCount = syncStatus.SynchronizeDocumentJobsCount,
				DeleteDocumentJobsCount = syncStatus.DeleteDocumentJobsCount,
				PurgedDocumentJobsCount = syncStatus.PurgedDocumentJobsCount,
				UpdatedUtc = syncStatus.UpdatedUtc
			};
		}

		[CanBeNull]
		public static ServiceUserModel ToDashboardModel([CanBeNull] this ServiceUser serviceUser)
		{
			if(serviceUser == null)
			{
				return null;
			}
			return new ServiceUserModel()
			{
				Id = serviceUser.Id,
				IdentityType = serviceUser.IdentityType,
				Name = serviceUser.Name,
				ClaimsList = (List<string>)serviceUser.ClaimsList
			};
		}

		[CanBeNull]
		public static HostModel ToDashboardModel([CanBeNull] this HostSettings hostSettings)
		{
			if(hostSettings == null)
			{
				return null;
			}
			return new HostModel()
			{
				Id = hostSettings.Id,
				Name = hostSettings.Name,
				HostName = hostSettings.HostName,
				RedirectUrl = hostSettings.RedirectUrl,
				ClientId = hostSettings.ClientId
			};
		}

		[CanBeNull]
		public static SmtpSettingsModel ToDashboardModel([CanBeNull] this Smtp smtp)
		{
			if(smtp == null)
			{
				return null;
			}
			return new SmtpSettingsModel()
			{
				ConnectionSecurity = smtp.ConnectionSecurity,
				Port = smtp.Port,
				Server = smtp.Server,
				From = smtp.From,
				Password = smtp.Password,
				To = smtp.To,
				RequiresAuthentication = smtp.RequiresAuthentication,
				UseDefaultCredentials = smtp.UseDefaultCredentials,
				UserName = smtp.UserName
			};
		}

		/// <summary>
		/// Only refreshes the name and workspace attribute fields; Id and RepositoryId are checked
		/// first and never written, so a DTO for another cabinet or repository throws
		/// ArgumentException before anything changes.
		/// </summary>
		public static void UpdateFromRest([NotNull] this Cabinet cabinet, [NotNull] NdCabinetInfo ndCabinetInfo)
		{
			Ensure.That(cabinet, nameof(cabinet)).IsNotNull();
			Ensure.That(ndCabinetInfo, nameof(ndCabinetInfo)).IsNotNull();

			if(cabinet.Id != ndCabinetInfo.Id)
			{
				throw new ArgumentException(string.Format(Resource.CabinetIdDoNotMatch, cabinet.Id, ndCabinetInfo.Id));
			}
			if(cabinet.RepositoryId != ndCabinetInfo.RepositoryId)
			{
				throw new ArgumentException(string.Format(Resource.RepositoryIdDoNotMatch, cabinet.RepositoryId, ndCabinetInfo.RepositoryId));
			}

			cabinet.Name = ndCabinetInfo.Name;
			cabinet.WorkspaceAttributeId = ndCabinetInfo.WorkspaceAttributeID;
			cabinet.WorkspaceAttributePluralName = ndCabinetInfo.WorkspaceAttributePluralName;
			cabinet.UpdatedUtc = DateTime.UtcNow;
		}

		/// <summary>
		/// Overwrites every tracked version field from the DTO, e.g. Number goes to VersionNumber
		/// and VersionName to Name. UpdatedUtc records the local sync time, while CreatedUtc and
		/// ModifiedUtc keep the server's timestamps.
		/// </summary>
		public static void UpdateFromRest([NotNull] this DocumentVersion dbVersionInfo, [NotNull] NdVersionInformation ndVersionInfo)
		{
			Ensure.That(dbVersionInfo, nameof(dbVersionInfo)).IsNotNull();
			Ensure.That(ndVersionInfo, nameof(ndVersionInfo)).IsNotNull();

			dbVersionInfo.VersionNumber = ndVersionInfo.Number;
			dbVersionInfo.CreatedFrom = ndVersionInfo.CreatedFrom;
			dbVersionInfo.IsOfficial = ndVersionInfo.IsOfficial;
			dbVersionInfo.IsLocked = ndVersionInfo.IsLocked;
			dbVersionInfo.Extension = ndVersionInfo.Extension;
			dbVersionInfo.Name = ndVersionInfo.VersionName;
			dbVersionInfo.VersionLabel = ndVersionInfo.VersionLabel;
			dbVersionInfo.Description = ndVersionInfo.Description;
			dbVersionInfo.CreatedByGuid = ndVersionInfo.CreatedByGuid;
			dbVersionInfo.CreatedBy = ndVersionInfo.CreatedBy;
			dbVersionInfo.CreatedUtc = ndVersionInfo.Created;
			dbVersionInfo.ModifiedByGuid = ndVersionInfo.ModifiedByGuid;
			dbVersionInfo.ModifiedBy = ndVersionInfo.ModifiedBy;
			dbVersionInfo.ModifiedUtc = ndVersionInfo.Modified;
			dbVersionInfo.FlexStoreId = ndVersionInfo.FlexStoreId;
			dbVersionInfo.UpdatedUtc = DateTime.UtcNow;
		}

		/// <summary>
		/// Unlike the cabinet update, AttachmentId is not compared but overwritten with the DTO's
		/// Id.
		/// </summary>
		public static void UpdateFromRest([NotNull] this DocumentAttachment dbAttachment, [NotNull] NdAttachment ndAttachment)
		{
			Ensure.That(dbAttachment, nameof(dbAttachment)).IsNotNull();
			Ensure.That(ndAttachment, nameof(ndAttachment)).IsNotNull();

			dbAttachment.AttachmentId = ndAttachment.Id;
			dbAttachment.AttachmentType = ndAttachment.AttachmentType;
			dbAttachment.Description = ndAttachment.Description;
			dbAttachment.Extension = ndAttachment.Extension;
			dbAttachment.Name = ndAttachment.Name;
			dbAttachment.UpdatedUtc = DateTime.UtcNow;
		}

		/// <summary>
		/// There is no null guard here; callers must pass a non-null entity. HostSettingsId is
		/// exposed as HostId.
		/// </summary>
		public static CredentialsModel ToDashboardModel([NotNull] this Credentials credentials)
		{
			return new CredentialsModel()
			{
				Id = credentials.Id,
				Name = credentials.Name,
				UserDisplayName = credentials.UserDisplayName,
				UserGuid = credentials.UserGuid,
				HostId = credentials.HostSettingsId,
				IsRemoved = credentials.IsRemoved,
				IsInvalidRefreshToken = credentials.IsInvalidRefreshToken,
				RefreshTokenUpdatedUtc = credentials.RefreshTokenUpdatedUtc
			};
		}

		/// <summary>
		/// The mapping is purely numeric: the value is accepted when MailKit defines the same
		/// integer, so 3 becomes SecureSocketOptions.StartTls, while a value MailKit does not
		/// define throws ArgumentException whose message is the parameter name.
		/// </summary>
		public static SecureSocketOptions ToMailKitSecureSocketOptions(this SmtpSecureSocketOptions socketOptions)
		{
			if(!Enum.IsDefined(typeof(SecureSocketOptions), (int)socketOptions))
			{
				throw new ArgumentException(nameof(socketOptions));
			}
			return (SecureSocketOptions)socketOptions;
		}
	}
}
