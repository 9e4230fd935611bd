/*
 * Maps the client's document records onto the COM extensibility models DocumentInfo,
 * DocumentInfo2, DocumentInfo3 and NdDocumentInfo, and maps a local echo record back to a server
 * document. The echo-based conversions read identifier, cabinet and file name from the nested
 * NdDocumentEchoInfo, leaving them null when it is absent, and take version, date and author from
 * the echo record itself. The server-based conversions copy the server fields directly. Profile
 * attributes go through Contracts.ProfileAttributeHelper, and GetProfileAttributes chooses between
 * a supplied server profile and the echo's own stored attributes.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Client.COM.Models;
using ZentaNor.Client.Common.Contracts.Models;
using DocumentInfo = ZentaNor.Client.COM.Models.DocumentInfo;
using ProfileAttribute = ZentaNor.Client.Common.Contracts.Models.ProfileAttribute;
using ServerDocumentInfo = ZentaNor.Client.Common.Contracts.Models.DocumentInfo;

namespace ZentaNor.Client.Common.Helpers
{
	/// <summary>
	/// Converts the client's document models (local echo copies and server documents) to the documents of the extensibility (COM) API.
	/// </summary>
	public static class DocumentInfoHelpers
	{
		/// <summary>
		/// A null IsOfficialVersion counts as unofficial; passing serverProfile replaces the echo's
		/// stored attributes with the server's.
		/// </summary>
		public static DocumentInfo ToExtensibilityDocumentInfo(this DocumentEchoInfo echoInfo, List<ProfileAttribute> serverProfile = null)
		{
			return new DocumentInfo
			{
				Identifier = echoInfo.NdDocumentEchoInfo?.Identifier,
				Cabinet = echoInfo.NdDocumentEchoInfo?.Cabinet,
				Version = echoInfo.Version,
				FileName = echoInfo.NdDocumentEchoInfo?.FileName,
				LastModified = echoInfo.Modified,
				CreatedBy = echoInfo.CreatedBy,
				ProfileAttributes = GetProfileAttributes(echoInfo, serverProfile),
				IsOfficialVersion = echoInfo.IsOfficialVersion ?? false
			};
		}

		/// <summary>
		/// Has the same fields as ToExtensibilityDocumentInfo plus a version label, which the
		/// caller supplies instead of it being read from the echo record.
		/// </summary>
		public static DocumentInfo3 ToExtensibilityDocumentInfo3(this DocumentEchoInfo echoInfo, List<ProfileAttribute> serverProfile, string versionLabel)
		{
			return new DocumentInfo3
			{
				Identifier = echoInfo.NdDocumentEchoInfo?.Identifier,
				Cabinet = echoInfo.NdDocumentEchoInfo?.Cabinet,
				Version = echoInfo.Version,
				FileName = echoInfo.NdDocumentEchoInfo?.FileName,
				LastModified = echoInfo.Modified,
				CreatedBy = echoInfo.CreatedBy,
				ProfileAttributes = GetProfileAttributes(echoInfo, serverProfile),
				IsOfficialVersion = echoInfo.IsOfficialVersion ?? false,
				VersionLabel = versionLabel
			};
		}

		/// <summary>
		/// A missing LastModified becomes DateTime.MinValue through GetValueOrDefault.
		/// </summary>
		public static DocumentInfo ToExtensibilityDocumentInfo(this ServerDocumentInfo documentInfo)
		{
			return new DocumentInfo
			{
				Identifier = documentInfo.Identifier,
				Cabinet = documentInfo.CabinetId,
				Version = documentInfo.Version,
				FileName = documentInfo.FileName,
				LastModified = documentInfo.LastModified.GetValueOrDefault(),
				CreatedBy = documentInfo.CreatedBy,
				ProfileAttributes = Contracts.ProfileAttributeHelper.ToExtensibilityProfileAttributes(documentInfo.ProfileAttributes),
				IsOfficialVersion = documentInfo.IsOfficialVersion
			};
		}

		/// <summary>
		/// cabinetName is only a display value; Cabinet still carries the CabinetId.
		/// </summary>
		public static DocumentInfo2 ToExtensibilityDocumentInfo2(this ServerDocumentInfo documentInfo, string cabinetName)
		{
			return new DocumentInfo2
			{
				Identifier = documentInfo.Identifier,
				Cabinet = documentInfo.CabinetId,
				CabinetName = cabinetName,
				Version = documentInfo.Version,
				FileName = documentInfo.FileName,
				LastModified = documentInfo.LastModified.GetValueOrDefault(),
				CreatedBy = documentInfo.CreatedBy,
				ProfileAttributes = Contracts.ProfileAttributeHelper.ToExtensibilityProfileAttributes(documentInfo.ProfileAttributes),
				IsOfficialVersion = documentInfo.IsOfficialVersion
			};
		}

		/// <summary>
		/// folderPath is stored in the CabinetName property, so a DocumentInfo3 built from a server
		/// document carries the folder path there and not a cabinet name.
		/// </summary>
		public static DocumentInfo3 ToExtensibilityDocumentInfo3(this ServerDocumentInfo documentInfo, string folderPath, string versionLabel)
		{
			return new DocumentInfo3
			{
				Identifier = documentInfo.Identifier,
				Cabinet = documentInfo.CabinetId,
				CabinetName = folderPath,
				Version = documentInfo.Version,
				FileName = documentInfo.FileName,
				LastModified = documentInfo.LastModified.GetValueOrDefault(),
				CreatedBy = documentInfo.CreatedBy,
				ProfileAttributes = Contracts.ProfileAttributeHelper.ToExtensibilityProfileAttributes(documentInfo.ProfileAttributes),
				IsOfficialVersion = documentInfo.IsOfficialVersion,
				VersionLabel = versionLabel
			};
		}

		/// <summary>
		/// The document of a local echo copy as the add-ins' utilities hand it on.
		/// </summary>
		public static NdDocumentInfo FromEchoInfo(this DocumentEchoInfo echoInfo)
		{
			var result = new NdDocumentInfo
			{
				Identifier = echoInfo.NdDocumentEchoInfo?.Identifier,
				Cabinet = echoInfo.NdDocumentEchoInfo?.Cabinet,
				Version = echoInfo.Version,
				FileName = echoInfo.NdDocumentEchoInfo?.FileName,
				LastModified = echoInfo.Modified,
				CreatedBy = echoInfo.CreatedBy,
				ProfileAttributes = new NdProfileAttributesCollection()
			};
			// With no echo details or no attributes, the collection is still created and
			// initialized from an empty list.
			result.ProfileAttributes.InitializeFromTextualRepresentation(echoInfo.NdDocumentEchoInfo?.ProfileAttributes ?? new List<NdProfileAttribute>());
			return result;
		}

		/// <summary>
		/// The server document that a local echo copy stands for.
		/// </summary>
		public static ServerDocumentInfo FromEchoInfoToDocumentInfo(this DocumentEchoInfo echoInfo)
		{
			// The server-side file name wins, and the local file's name is used only when the echo
			// has no details; for Report.docx this gives Name Report and Extension docx, and a
			// name without a dot gives an empty Extension.
			var fileName = echoInfo.NdDocumentEchoInfo?.FileName ?? Path.GetFileName(echoInfo.LocalFileName);
			// ProfileAttributes stays null when the echo details or their attribute list are
			// missing; each attribute keeps only its name in the definition and its value as text.
			return new ServerDocumentInfo
			{
				Id = echoInfo.Id,
				Identifier = echoInfo.NdDocumentEchoInfo?.Identifier,
				CabinetId = echoInfo.NdDocumentEchoInfo?.Cabinet,
				RepositoryId = echoInfo.NdDocumentEchoInfo?.RepositoryId,
				Name = Path.GetFileNameWithoutExtension(fileName),
				Extension = Path.GetExtension(fileName)?.TrimStart('.'),
				Version = echoInfo.Version,
				VersionLabel = echoInfo.VersionLabel,
				VersionsCount = echoInfo.NdDocumentEchoInfo?.VersionsCount ?? 0,
				LatestVersionLabel = echoInfo.NdDocumentEchoInfo?.LatestVersionLabel,
				LastModified = echoInfo.Modified,
				CreatedBy = echoInfo.CreatedBy,
				IsOfficialVersion = echoInfo.IsOfficialVersion ?? false,
				IsEcho = echoInfo.IsEcho ?? false,
				ContentServerSupported = echoInfo.NdDocumentEchoInfo?.ContentServerSupported ?? false,
				ProfileAttributes = echoInfo.NdDocumentEchoInfo?.ProfileAttributes?.Select(attribute => new ProfileAttribute
				{
					Id = attribute.Id,
					Definition = new ProfileAttributeDefinition { Name = attribute.Name },
					Value = attribute.Value?.ToString(),
					RepositoryId = attribute.RepositoryId
				}).ToList()
			};
		}

		/// <summary>
		/// A non-null serverProfile is used even when it is empty; only null falls back to the
		/// echo's attributes, which can themselves be null when the echo has no details.
		/// </summary>
		private static IProfileAttributesCollection GetProfileAttributes(DocumentEchoInfo echoInfo, List<ProfileAttribute> serverProfile)
		{
			return serverProfile != null
				? Contracts.ProfileAttributeHelper.ToExtensibilityProfileAttributes(serverProfile)
				: Contracts.ProfileAttributeHelper.ToExtensibilityProfileAttributes(echoInfo.NdDocumentEchoInfo?.ProfileAttributes?.Select(attribute => (IProfileAttribute)attribute.FromNdProfileAttribute()).ToList());
		}
	}
}
