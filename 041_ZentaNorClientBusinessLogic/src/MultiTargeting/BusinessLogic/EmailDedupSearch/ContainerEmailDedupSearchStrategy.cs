/*
 * Finds an earlier-filed copy of an email for a container target by running each candidate through
 * a chain of filters. A candidate is skipped when its location conflicts, or for cabinet
 * destinations when it lies in a Cabinet or MatterCenter container. For cabinet destinations with
 * workspace attributes, the candidate must also match the selected workspace, which is looked up
 * through the adapter. Conflict checking for a known document looks at profile attributes only.
 */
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
	public class ContainerEmailDedupSearchStrategy : BaseEmailDedupSearchStrategy
	{
		public ContainerEmailDedupSearchStrategy(IUserAdapter userAdapter, IZentaNorAdapter documentsAdapter, IEmailFilingSettings emailFilingSettings) : base(userAdapter, documentsAdapter, emailFilingSettings)
		{
		}

	protected override OperationResult<DocumentInfo> GetEmailDuplicate(string cabinetId, bool isCabinetDestination, StorageItemType directoryType, 
		string directoryId, EmailDuplicateSearchData emailDuplicateSearchData, List<ProfileAttribute> profileAttributes, string parentWorkspaceId, 
		string operationId)
	{
		var mailsByEmailId = DocumentsAdapter.SearchDuplicatedEmail(cabinetId, emailDuplicateSearchData.EmailId, 
			emailDuplicateSearchData.Extension?.Equals(".eml") == true && EmailFilingSettings.DeDupeEML,
			OptionalAttributesHolder.EmailSearchDuplicates, operationId);

		// A failed or empty search falls through to the final return, which keeps the adapter's
		// status and carries a null document.
		if (mailsByEmailId.HasResult && mailsByEmailId.Result.Any())
		{
			foreach (var mail in mailsByEmailId.Result)
			{
				var hasLocationConflict = CheckLocationConflict(mail, directoryId, parentWorkspaceId, isCabinetDestination, directoryType);

				if (hasLocationConflict)
				{
					continue;
				}

				// Outside a cabinet destination, the first candidate without a location conflict
				// is accepted at once.
				if (!isCabinetDestination)
				{
					return OperationResult.Successful(mail);
				}

				if (mail.DocumentContainers.Any(i => i.Type == ContainerType.Cabinet || i.Type == ContainerType.MatterCenter))
				{
					continue;
				}

				var targetWorkspaceAttributes = GetWorkspaceAttributes(profileAttributes);

				if (!targetWorkspaceAttributes.Any())
				{
					return OperationResult.Successful(mail);
				}

				// If any target workspace attribute is blank, only candidates outside every
				// workspace are accepted. For example, targets Client="A" and Matter="" reject a
				// mail that sits in a workspace.
				if (targetWorkspaceAttributes.Any(i => string.IsNullOrWhiteSpace(i.Value)))
				{
					if (mail.DocumentContainers.Any(i => i.Type == ContainerType.Workspace))
					{
						continue;
					}

					return OperationResult.Successful(mail);
				}

				if (!mail.DocumentContainers.Any(i => i.Type == ContainerType.Workspace))
				{
					continue;
				}

				// The first attribute value and the optional second one identify the selected
				// workspace. If the lookup fails, the candidate is skipped and the loop does not
				// stop.
				var getSelectedWorkspaceInfo = DocumentsAdapter.GetWorkspaceInfo(directoryId, targetWorkspaceAttributes.First().Value,
					targetWorkspaceAttributes.Skip(1).FirstOrDefault()?.Value);

				if (!getSelectedWorkspaceInfo.HasResult)
				{
					continue;
				}

				// The candidate's workspace containers are compared with the envelope of the
				// selected workspace.
				if (CheckWorkspacesConflict(mail.DocumentContainers?.Where(i => i.Type == ContainerType.Workspace), getSelectedWorkspaceInfo.Result.DocInfo.Envelope))
				{
					continue;
				}

				return OperationResult.Successful(mail);
			}
		}

		return mailsByEmailId.WithResult((DocumentInfo)null);
	}

		/// <summary>
		/// Unlike the cabinet strategy, location plays no part in this conflict check.
		/// </summary>
		protected override bool CheckEmailsForConflict(DocumentInfo documentInfo, List<ProfileAttribute> profileAttributes, string directoryId, string parentWorkspaceId,
			bool isCabinetDestination, StorageItemType storageType)
		{
			return CheckAttributesForConflict(documentInfo.ProfileAttributes, profileAttributes);
		}
	}
}
