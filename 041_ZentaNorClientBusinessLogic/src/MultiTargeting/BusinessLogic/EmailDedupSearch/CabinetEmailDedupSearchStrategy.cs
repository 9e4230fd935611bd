/*
 * Finds an earlier-filed copy of an email when the target is a cabinet, and decides whether that
 * copy counts as a duplicate. GetEmailDuplicate asks the documents adapter for candidates matching
 * the email id. It then returns the first candidate that passes either a location-and-container
 * test or a workspace-attribute test. CheckEmailsForConflict combines the attribute and location
 * checks for a single known document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;

namespace ZentaNor.Client.BusinessLogic.EmailDedupSearch
{
	public class CabinetEmailDedupSearchStrategy : BaseEmailDedupSearchStrategy
	{
		public CabinetEmailDedupSearchStrategy(IUserAdapter userAdapter, IZentaNorAdapter documentsAdapter, IEmailFilingSettings emailFilingSettings) : base(userAdapter, documentsAdapter, emailFilingSettings)
		{
		}

		/// <summary>
		/// The adapter's operation status is passed on to the caller through WithResult, even when
		/// the returned document is null.
		/// </summary>
		protected override OperationResult<DocumentInfo> GetEmailDuplicate(string cabinetId, bool isCabinetDestination, StorageItemType directoryType, string directoryId,
			EmailDuplicateSearchData emailDuplicateSearchData, List<ProfileAttribute> profileAttributes, string parentWorkspaceId, string operationId)
		{
			// EML content de-duplication is requested only when the extension is exactly ".eml"
			// and the DeDupeEML setting is on. The comparison is case-sensitive, so ".EML" does
			// not turn it on.
			var existingDocument = DocumentsAdapter.SearchDuplicatedEmail(cabinetId, emailDuplicateSearchData.EmailId,
				emailDuplicateSearchData.Extension?.Equals(".eml") == true && EmailFilingSettings.DeDupeEML,
				OptionalAttributesHolder.EmailSearchDuplicates, operationId);

			if (!existingDocument.HasResult || !existingDocument.Result.Any())
			{
				return existingDocument.WithResult<DocumentInfo>(null);
			}

			var hasAttributesConflict = false;

			foreach (var emailDuplicate in existingDocument.Result)
			{
				var hasLocationConflict = CheckLocationConflict(emailDuplicate, directoryId, parentWorkspaceId, isCabinetDestination, directoryType);

				// True when the candidate sits in an acceptable location and either the
				// destination is not a cabinet or the candidate has no Cabinet or MatterCenter
				// container.
				var isCabizentaNorConflict = !hasLocationConflict && (!isCabinetDestination ||
				                                 !emailDuplicate.DocumentContainers.Any(
					                                 i => i.Type == ContainerType.Cabinet || i.Type == ContainerType.MatterCenter));

				// A workspace attribute conflicts when the candidate lacks it or holds a different
				// value. For example, target Client="A" against candidate Client="B" conflicts. If
				// the attribute is missing from the candidate and the target value is null,
				// string.Equals(null, null) is true, so there is no conflict.
				hasAttributesConflict = GetWorkspaceAttributes(profileAttributes).Any(workspaceAttribute => !string.Equals(emailDuplicate.ProfileAttributes
					.FirstOrDefault(attribute => attribute.Id.Equals(workspaceAttribute.Id))?.Value, workspaceAttribute.Value));
				// The test is an OR, so a candidate in a conflicting location is still returned
				// when all its workspace attributes match.
				if (isCabizentaNorConflict || !hasAttributesConflict)
				{
					return existingDocument.WithResult(emailDuplicate);
				}
			}

			return existingDocument.WithResult((DocumentInfo) null);
		}

		protected override bool CheckEmailsForConflict(DocumentInfo documentInfo, List<ProfileAttribute> profileAttributes, string directoryId, string parentWorkspaceId,
			bool isCabinetDestination, StorageItemType storageType)
		{
			// A conflict in either profile attributes or location is enough to report true.
			return CheckAttributesForConflict(documentInfo.ProfileAttributes, profileAttributes) ||
			       CheckLocationConflict(documentInfo, directoryId, parentWorkspaceId, isCabinetDestination, storageType);
		}
	}
}
