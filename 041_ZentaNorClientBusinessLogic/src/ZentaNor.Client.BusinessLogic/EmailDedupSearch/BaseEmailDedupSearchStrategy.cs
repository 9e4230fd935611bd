/*
 * Decides whether an email about to be filed already exists in the document store and, if it does,
 * whether the existing copy conflicts with the requested filing. SearchDuplicates drives the flow.
 * It asks a subclass to find a candidate through GetEmailDuplicate, then asks the subclass through
 * CheckEmailsForConflict whether that candidate differs. It then either adds version details to
 * the result or writes a journal record. The protected helpers give subclasses shared rules for
 * comparing profile attributes, for checking whether the candidate already sits in the target
 * folder, collaboration space, workspace or cabinet, and for normalizing container ids. The
 * adapters and settings are set once in the constructor and only read afterwards.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models;
using NdAttributeType = ZentaNor.Rest.Contracts.Enums.V1.NdAttributeType;

namespace ZentaNor.Client.BusinessLogic.EmailDedupSearch
{
    /// <summary>
    /// Subclasses supply the search itself and the conflict rule, while this base keeps the shared
    /// sequence and shapes the result.
    /// </summary>
    public abstract class BaseEmailDedupSearchStrategy : IEmailDedupSearchStrategy
    {
        public BaseEmailDedupSearchStrategy(IUserAdapter userAdapter, IZentaNorAdapter documentsAdapter, IEmailFilingSettings emailFilingSettings)
        {
            UserAdapter = userAdapter;
            DocumentsAdapter = documentsAdapter;
            EmailFilingSettings = emailFilingSettings;
        }

        protected IUserAdapter UserAdapter { get; private set; }
        protected IZentaNorAdapter DocumentsAdapter { get; private set; }
        protected IEmailFilingSettings EmailFilingSettings { get; private set; }

        /// <summary>
        /// Returns an empty result with HasDuplicate false when the search yields no document,
        /// whatever the cause. Otherwise it returns a duplicate result whose ConflictsWithDuplicate
        /// tells the caller whether the existing copy differs in attributes or location.
        /// </summary>
        public OperationResult<DuplicationSearchResult> SearchDuplicates(string cabinetId, StorageItemType directoryType, string directoryId,
            EmailDuplicateSearchData emailDuplicateSearchData, List<ProfileAttribute> profileAttributes, string parentWorkspaceId, string operationId = null)
        {
            // A destination equal to the cabinet id means filing at cabinet level, which changes
            // how location conflicts are judged for the top-level storage types.
            var isCabinetDestination = cabinetId.Equals(directoryId);

            OperationResult<DocumentInfo> duplicateSearchIssueResult = GetEmailDuplicate(cabinetId, isCabinetDestination, directoryType,
                directoryId, emailDuplicateSearchData, profileAttributes, parentWorkspaceId, operationId);

            // A missing value and a null value are treated alike: both fall through to the empty
            // successful result at the end.
            if (duplicateSearchIssueResult.HasResult && duplicateSearchIssueResult.Result != null)
            {
                var duplicatedItemInfo = duplicateSearchIssueResult.Result;
                var emailDuplicateInfo = new DuplicationSearchResult
                {
                    HasDuplicate = true,
                    ConflictsWithDuplicate = CheckEmailsForConflict(duplicatedItemInfo, profileAttributes, directoryId, parentWorkspaceId, isCabinetDestination, directoryType),
                    DuplicateIdentifier = duplicatedItemInfo.Identifier,
                    DuplicateLink = duplicatedItemInfo.Url,
                };

                // Only a conflicting duplicate is reported with its filing date and author, taken
                // from the version whose number equals the official one.
                if (emailDuplicateInfo.ConflictsWithDuplicate)
                {
                    var version = duplicatedItemInfo.Versions.Versions.FirstOrDefault(i => i.Number == duplicatedItemInfo.Versions.Official);
                    emailDuplicateInfo.FileDate = version.Created;
                    emailDuplicateInfo.UserName = version.CreatedBy;
                }
                else
                {
                    // just info for journal
                    JournalHelper.AddEmailRecord("Email Saving Canceled (Duplicate found)",
                        emailDuplicateSearchData.Subject,
                        emailDuplicateSearchData.EmailId,
                        UserAdapter.GetCurrentUserId()?.Result,
                        duplicatedItemInfo.Id,
                        duplicateSearchIssueResult);
                }

                // The new result carries over the state of the search result and replaces its
                // payload with the duplicate details.
                return new OperationResult<DuplicationSearchResult>(duplicateSearchIssueResult, emailDuplicateInfo);
            }

            return OperationResult.Successful(new DuplicationSearchResult());
        }

        protected abstract bool CheckEmailsForConflict(DocumentInfo documentInfo, List<ProfileAttribute> profileAttributes, string directoryId, 
            string parentWorkspaceId, bool isCabinetDestination, StorageItemType storageType);

        /// <summary>
        /// Returns true when the attribute lists differ. Both null or empty means no conflict, and
        /// different counts mean conflict, so a null list differs from a non-empty one. With equal
        /// counts, attributes are compared pairwise by position. Example: an existing value "abc"
        /// and a new value " ABC " with the same Id are trimmed and compared case-insensitively as
        /// equal, so there is no conflict.
        /// </summary>
        protected bool CheckAttributesForConflict(List<ProfileAttribute> existingAttributes, List<ProfileAttribute> newAttributes)
        {
            var newAttributesAreEmpty = (existingAttributes == null || !existingAttributes.Any()) && (newAttributes == null || !newAttributes.Any());
            var attributesHaveSamePositions = existingAttributes?.Count == newAttributes?.Count;
            var attributesHaveSameValues = false;

            if (!newAttributesAreEmpty && attributesHaveSamePositions)
            {
                for (var i = 0; i < existingAttributes.Count; i++)
                {
                    var newAttribute = newAttributes[i];
                    // A new date attribute that is blank and untouched by the user is skipped, so
                    // an empty default date never causes a conflict.
                    if (newAttribute.Definition.Type != NdAttributeType.Date || !string.IsNullOrWhiteSpace(newAttribute.Value) || newAttribute.IsInitialValueChangedByUser)
                    {
                        var existingAttribute = existingAttributes[i];
                        var existingValue = PrepareAttributeValue(existingAttribute.Value, existingAttribute.Definition.Type);
                        var value = PrepareAttributeValue(newAttribute.Value, newAttribute.Definition.Type);

                        // The flag becomes true when a pair differs in Id or in value, and the
                        // loop stops at the first such pair.
                        attributesHaveSameValues = existingAttribute.Id != newAttribute.Id || !string.Equals(existingValue, value, StringComparison.OrdinalIgnoreCase);
                        if (attributesHaveSameValues)
                            break;
                    }
                }
            }

            return !newAttributesAreEmpty && (!attributesHaveSamePositions || attributesHaveSameValues);
        }

        /// <summary>
        /// Returns true when the duplicate is not already in the requested location. Container ids
        /// are decoded with DecodeIdFromUrl and compared with the trimmed target id. Storage types
        /// not listed are always treated as conflicting.
        /// </summary>
        protected bool CheckLocationConflict(DocumentInfo documentInfo, string directoryId, string parentWorkspaceId, bool isCabinetDestination, StorageItemType storageType)
        {
            switch (storageType)
            {
                case StorageItemType.Folder:
                    // The null-conditional chain yields null when there are no containers, and
                    // null != true is true, so a missing container list counts as a conflict.
                    return documentInfo.DocumentContainers?.Where(i => i.Type == ContainerType.Folder)?.
                        Any(folder => string.Equals(directoryId?.TrimEnvelopeId(), DecodeIdFromUrl(folder.Id))) != true;

                case StorageItemType.CollaborationSpace:
                    return documentInfo.DocumentContainers?.Where(i => i.Type == ContainerType.CollaborationSpace)?.
                        Any(collaborationSpace => string.Equals(directoryId?.TrimEnvelopeId(), DecodeIdFromUrl(collaborationSpace.Id))) != true;

                case StorageItemType.Top:
                case StorageItemType.LinkedToFolder:
                case StorageItemType.QuickViewMatter:
                    // At cabinet level only the document's cabinet id is compared. Below cabinet
                    // level, the document's workspaces are matched against the parent workspace.
                    if (isCabinetDestination)
                        return !string.Equals(documentInfo.CabinetId, directoryId);
                    else
                        return CheckWorkspacesConflict(documentInfo.DocumentContainers?.Where(i => i.Type == ContainerType.Workspace), parentWorkspaceId);

                case StorageItemType.Workspace:
                    return CheckWorkspacesConflict(documentInfo.DocumentContainers?.Where(i => i.Type == ContainerType.Workspace), parentWorkspaceId);

                default:
                    return true; 
            }
        }

        /// <summary>
        /// Collects the first workspace attribute and, when its definition links to another
        /// attribute by a positive id, that linked attribute too. The final reverse puts the linked
        /// attribute before the workspace attribute. With no workspace attribute, or a null list,
        /// the result is empty.
        /// </summary>
        protected List<ProfileAttribute> GetWorkspaceAttributes(List<ProfileAttribute> profileAttributes)
        {
            var workspaceAttributes = new List<ProfileAttribute>();

            ProfileAttribute workspaceAttribute = profileAttributes?.FirstOrDefault(i => i.Definition.IsWorkspaceAttribute);
            if (workspaceAttribute != null)
            {
                workspaceAttributes.Add(workspaceAttribute);
                
                if (workspaceAttribute.Definition.LinkedId > 0)
                {
                    var linkedAttribute = profileAttributes.FirstOrDefault(a => a.Id == workspaceAttribute.Definition.LinkedId);
                    workspaceAttributes.Add(linkedAttribute);
                }
            }

            workspaceAttributes.Reverse();
            return workspaceAttributes;
        }

        /// <summary>
        /// Turns a container id in path form into the colon-separated form used by directory ids,
        /// so "a/b" becomes "a:b" before TrimEnvelopeId is applied.
        /// </summary>
        protected string DecodeIdFromUrl(string url)
        {
            return url?.Replace('/', ':').TrimEnvelopeId();
        }

        /// <summary>
        /// Returns true when the document is in none of the given workspaces. It also returns true
        /// for a null or an empty sequence.
        /// </summary>
        protected bool CheckWorkspacesConflict(IEnumerable<DocumentContainer> documentWorkspaces, string workspaceId)
        {
            if (documentWorkspaces == null)
                return true;

            return !documentWorkspaces.Any(workspace => string.Equals(workspaceId?.TrimEnvelopeId(), DecodeIdFromUrl(workspace.Id)));
        }

        /// <summary>
        /// Subclasses return the candidate duplicate document, if any. The base treats a result
        /// with no value, or with a null value, as no duplicate.
        /// </summary>
        protected abstract OperationResult<DocumentInfo> GetEmailDuplicate(string cabinetId, bool isCabinetDestination, StorageItemType directoryType,
            string directoryId, EmailDuplicateSearchData emailDuplicateSearchData, List<ProfileAttribute> profileAttributes, string parentWorkspaceId,
            string operationId);

        /// <summary>
        /// Normalizes a value for comparison. Blank becomes empty and other text is trimmed. A date
        /// that parses under the invariant culture is rewritten as a short date in the current
        /// culture, so two spellings of the same date compare equal. An unparseable date stays as
        /// trimmed text.
        /// </summary>
        private string PrepareAttributeValue(string value, NdAttributeType attributeType)
        {
            string attributeValue = string.IsNullOrWhiteSpace(value) ? string.Empty : value.Trim();
            if (attributeType == NdAttributeType.Date)
            {
                if (DateTime.TryParse(attributeValue, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.AllowWhiteSpaces, out var instance))
                {
                    attributeValue = instance.ToShortDateString();
                }
            }

            return attributeValue;
        }
    }
}
