/*
 * Supplies fixed lists of OptionalAttributes values, one per named calling site, plus two helpers
 * that widen such a list. Every property is expression-bodied, so each read builds a new List, and
 * a caller can add to or remove from what it gets without changing what the next caller receives.
 * AddAttributesToCheckDeletedDocumentOrVersion is meant to be chained onto one of those lists: it
 * changes that same list in place through AddAttributesIfNotExists and returns it. Nothing is kept
 * between calls, so the class holds no shared state and needs no call order.
 */
using System.Collections.Generic;
using ZentaNor.Rest.Contracts.Enums.V2;

namespace ZentaNor.Client.Common.Helpers
{
    /// <summary>
    /// Declared static so that its lists and its extension method can be used without an instance;
    /// C# requires an extension method to sit in a non-generic static class, and this class is one.
    /// </summary>
    public static class OptionalAttributesHolder
    {
        /// <summary>
        /// Six entries. Because the body runs again on every read, two reads of ContainerSelection
        /// give two different List objects with equal contents. A cached copy will not see edits
        /// made to another copy, and comparing two reads by reference gives false.
        /// </summary>
        public static List<OptionalAttributes> ContainerSelection => new List<OptionalAttributes>
        {
            OptionalAttributes.Is_Folder,
            OptionalAttributes.Profile,
            OptionalAttributes.Is_Container,
            OptionalAttributes.Title,
            OptionalAttributes.Path,
            OptionalAttributes.Email_Attachments
        };

        /// <summary>
        /// Five entries. It has Workflow_Status, which CheckOutManagerCheckOut lacks, and it has no
        /// File_Type.
        /// </summary>
        public static List<OptionalAttributes> DocumentApplicationAddInBaseInitializeSaveModel => new List<OptionalAttributes>
        {
            OptionalAttributes.Profile,
            OptionalAttributes.Is_Folder,
            OptionalAttributes.Title,
            OptionalAttributes.Workflow_Status,
            OptionalAttributes.Email_Attachments
        };

        /// <summary>
        /// Same four values in the same order as FileCacheManagerCheckOutConflict. The two are
        /// separate definitions, so editing one leaves the other as it is.
        /// </summary>
        public static List<OptionalAttributes> CheckOutManagerCheckOut => new List<OptionalAttributes>
        {
            OptionalAttributes.Profile,
            OptionalAttributes.Is_Folder,
            OptionalAttributes.File_Type,
            OptionalAttributes.Email_Attachments
        };

        /// <summary>
        /// Eleven entries. EchoingObtainDocumentWithOnHoldState repeats these eleven in the same
        /// order and appends OnHoldState, so an edit here usually needs the same edit there.
        /// </summary>
        public static List<OptionalAttributes> EchoingObtainDocument => new List<OptionalAttributes>
        {
            OptionalAttributes.Profile,
            OptionalAttributes.Echoing_Permessions,
            OptionalAttributes.Is_Folder,
            OptionalAttributes.Is_Private,
            OptionalAttributes.Title,
            OptionalAttributes.Workflow_Status,
            OptionalAttributes.Is_Container,
            OptionalAttributes.Path,
            OptionalAttributes.Area,
            OptionalAttributes.Email_Attachments,
            OptionalAttributes.File_Type
        };

        /// <summary>
        /// Twelve entries: the EchoingObtainDocument list with OnHoldState added as the last item.
        /// </summary>
        public static List<OptionalAttributes> EchoingObtainDocumentWithOnHoldState => new List<OptionalAttributes>
        {
            OptionalAttributes.Profile,
            OptionalAttributes.Echoing_Permessions,
            OptionalAttributes.Is_Folder,
            OptionalAttributes.Is_Private,
            OptionalAttributes.Title,
            OptionalAttributes.Workflow_Status,
            OptionalAttributes.Is_Container,
            OptionalAttributes.Path,
            OptionalAttributes.Area,
            OptionalAttributes.Email_Attachments,
            OptionalAttributes.File_Type,
            OptionalAttributes.OnHoldState
        };

        /// <summary>
        /// Four entries. This list and DocumentToSaveAttachmentViewModelAttachmentInfo hold the
        /// same four values in a different order.
        /// </summary>
        public static List<OptionalAttributes> EchoingRenameDocument => new List<OptionalAttributes>
        {
            OptionalAttributes.Profile,
            OptionalAttributes.Is_Private,
            OptionalAttributes.Is_Folder,
            OptionalAttributes.Email_Attachments
        };

        public static List<OptionalAttributes> FileCacheManagerCheckOutConflict => new List<OptionalAttributes>
        {
            OptionalAttributes.Profile,
            OptionalAttributes.Is_Folder,
            OptionalAttributes.File_Type,
            OptionalAttributes.Email_Attachments
        };

        /// <summary>
        /// Eight entries. It is the only list here that pairs Area with Is_Container without also
        /// asking for Path.
        /// </summary>
        public static List<OptionalAttributes> MetadataPersistenceManagerCreateNewVersion => new List<OptionalAttributes>
        {
            OptionalAttributes.Profile,
            OptionalAttributes.Is_Folder,
            OptionalAttributes.Title,
            OptionalAttributes.Workflow_Status,
            OptionalAttributes.Email_Attachments,
            OptionalAttributes.Is_Private,
            OptionalAttributes.Is_Container,
            OptionalAttributes.Area
        };

        /// <summary>
        /// One of only three lists that include Custom_4. The other two are
        /// SaveDialogViewModelLoadingMetadata and LocationsTree.
        /// </summary>
        public static List<OptionalAttributes> EmailSearchDuplicates => new List<OptionalAttributes>
        {
            OptionalAttributes.Is_Container,
            OptionalAttributes.Title,
            OptionalAttributes.Custom_4,
            OptionalAttributes.Is_Folder,
            OptionalAttributes.Path,
            OptionalAttributes.Profile,
            OptionalAttributes.Workflow_Status
        };

        /// <summary>
        /// Sixteen entries, the longest list in the class. It still leaves out OnHoldState,
        /// Custom_4, Echoing_Actions, Has_Child_Folder and Attachments, so a caller that needs any
        /// of those must add them to the returned list.
        /// </summary>
        public static List<OptionalAttributes> AllInfo => new List<OptionalAttributes>
        {
            OptionalAttributes.Profile,
            OptionalAttributes.File_Type,
            OptionalAttributes.Is_Folder,
            OptionalAttributes.Create_Date,
            OptionalAttributes.Is_Private,
            OptionalAttributes.Version_Update_Date,
            OptionalAttributes.Modify_Date,
            OptionalAttributes.Is_Container,
            OptionalAttributes.Path,
            OptionalAttributes.Title,
            OptionalAttributes.Workflow_Status,
            OptionalAttributes.Version,
            OptionalAttributes.Area,
            OptionalAttributes.Email_Counterparty_Addresses,
            OptionalAttributes.Echoing_Permessions,
            OptionalAttributes.Email_Attachments
        };

        /// <summary>
        /// Three entries. ZentaNorAdapterVersions is this list with Workflow_Status dropped.
        /// </summary>
        public static List<OptionalAttributes> ZentaNorAdapterGetVersions => new List<OptionalAttributes>
        {
            OptionalAttributes.Is_Folder,
            OptionalAttributes.Workflow_Status,
            OptionalAttributes.Email_Attachments
        };

        public static List<OptionalAttributes> ZentaNorAdapterFavoriteAndRecentWorkspaces => new List<OptionalAttributes>
        {
            OptionalAttributes.Profile,
            OptionalAttributes.Email_Attachments
        };

        /// <summary>
        /// A single entry. No other list here consists of Email_Counterparty_Addresses alone.
        /// </summary>
        public static List<OptionalAttributes> ZentaNorAdapterLockDocumentInformation => new List<OptionalAttributes>
        {
            OptionalAttributes.Email_Counterparty_Addresses
        };

        /// <summary>
        /// Two entries, both of which also appear in ZentaNorAdapterGetVersions.
        /// </summary>
        public static List<OptionalAttributes> ZentaNorAdapterVersions => new List<OptionalAttributes>
        {
            OptionalAttributes.Is_Folder,
            OptionalAttributes.Email_Attachments
        };

        /// <summary>
        /// Seven entries. These are ExtensibilityServiceGetDocumentInfo's eight values less
        /// Workflow_Status.
        /// </summary>
        public static List<OptionalAttributes> ExtensibilityProviderGetDocumentInfoByImport => new List<OptionalAttributes>
        {
            OptionalAttributes.Profile,
            OptionalAttributes.Title,
            OptionalAttributes.Is_Container,
            OptionalAttributes.Is_Folder,
            OptionalAttributes.Path,
            OptionalAttributes.Email_Attachments,
            OptionalAttributes.Is_Private
        };

        /// <summary>
        /// Four entries. It is the same set as DocumentVersionNotificationViewModelEmailCopy,
        /// listed in a different order.
        /// </summary>
        public static List<OptionalAttributes> ExtensibilityProviderCheckOut => new List<OptionalAttributes>
        {
            OptionalAttributes.Is_Folder,
            OptionalAttributes.Profile,
            OptionalAttributes.Title,
            OptionalAttributes.Email_Attachments
        };

        public static List<OptionalAttributes> ExtensibilityProviderDownload => new List<OptionalAttributes>
        {
            OptionalAttributes.Is_Folder,
            OptionalAttributes.Profile,
            OptionalAttributes.Is_Container,
            OptionalAttributes.Title,
            OptionalAttributes.Workflow_Status,
            OptionalAttributes.Path,
            OptionalAttributes.Email_Attachments
        };

        /// <summary>
        /// Six entries. Unlike most neighbouring lists, it does not include Email_Attachments.
        /// </summary>
        public static List<OptionalAttributes> ExtensibilityProviderEditProfile => new List<OptionalAttributes>
        {
            OptionalAttributes.Profile,
            OptionalAttributes.Title,
            OptionalAttributes.Is_Container,
            OptionalAttributes.Is_Folder,
            OptionalAttributes.Path,
            OptionalAttributes.Is_Private
        };

        /// <summary>
        /// Eight entries. ExtensibilityServiceGetDocumentInfo2 is this list without Is_Container.
        /// </summary>
        public static List<OptionalAttributes> ExtensibilityServiceGetDocumentInfo => new List<OptionalAttributes>
        {
            OptionalAttributes.Profile,
            OptionalAttributes.Title,
            OptionalAttributes.Is_Container,
            OptionalAttributes.Is_Folder,
            OptionalAttributes.Workflow_Status,
            OptionalAttributes.Path,
            OptionalAttributes.Email_Attachments,
            OptionalAttributes.Is_Private
        };

        /// <summary>
        /// Seven entries: ExtensibilityServiceGetDocumentInfo with Is_Container removed and the
        /// remaining order kept.
        /// </summary>
        public static List<OptionalAttributes> ExtensibilityServiceGetDocumentInfo2 => new List<OptionalAttributes>
        {
            OptionalAttributes.Profile,
            OptionalAttributes.Title,
            OptionalAttributes.Is_Folder,
            OptionalAttributes.Workflow_Status,
            OptionalAttributes.Path,
            OptionalAttributes.Email_Attachments,
            OptionalAttributes.Is_Private
        };

        /// <summary>
        /// Six entries. ExtensibilityServiceDownload2 holds the same six values, with Is_Container
        /// and Title swapped in position.
        /// </summary>
        public static List<OptionalAttributes> ExtensibilityServiceCheckOut2 => new List<OptionalAttributes>
        {
            OptionalAttributes.Profile,
            OptionalAttributes.Title,
            OptionalAttributes.Is_Folder,
            OptionalAttributes.Is_Container,
            OptionalAttributes.Path,
            OptionalAttributes.Email_Attachments
        };

        public static List<OptionalAttributes> ExtensibilityServiceDownload2 => new List<OptionalAttributes>
        {
            OptionalAttributes.Profile,
            OptionalAttributes.Is_Folder,
            OptionalAttributes.Is_Container,
            OptionalAttributes.Title,
            OptionalAttributes.Path,
            OptionalAttributes.Email_Attachments
        };

        public static List<OptionalAttributes> DocumentToSaveAttachmentViewModelAttachmentInfo => new List<OptionalAttributes>
        {
            OptionalAttributes.Profile,
            OptionalAttributes.Is_Folder,
            OptionalAttributes.Email_Attachments,
            OptionalAttributes.Is_Private
        };

        /// <summary>
        /// Same four values in the same order as DocumentVersionNotificationViewModelResponseEmail.
        /// The two are still separate lists, so an edit to one does not reach the other.
        /// </summary>
        public static List<OptionalAttributes> DocumentVersionNotificationViewModelEmailCopy => new List<OptionalAttributes>
        {
            OptionalAttributes.Profile,
            OptionalAttributes.Is_Folder,
            OptionalAttributes.Title,
            OptionalAttributes.Email_Attachments
        };

        public static List<OptionalAttributes> DocumentVersionNotificationViewModelResponseEmail => new List<OptionalAttributes>
        {
            OptionalAttributes.Profile,
            OptionalAttributes.Is_Folder,
            OptionalAttributes.Title,
            OptionalAttributes.Email_Attachments
        };

        /// <summary>
        /// Eight entries. SaveDialogViewModelLoadingMetadata holds these same eight values and adds
        /// Custom_4.
        /// </summary>
        public static List<OptionalAttributes> SaveDialogViewModelGetDocumentInfoForSelectedDocument => new List<OptionalAttributes>
        {
            OptionalAttributes.Is_Container,
            OptionalAttributes.Profile,
            OptionalAttributes.Title,
            OptionalAttributes.Is_Folder,
            OptionalAttributes.Workflow_Status,
            OptionalAttributes.Path,
            OptionalAttributes.Email_Attachments,
            OptionalAttributes.Is_Private
        };

        public static List<OptionalAttributes> SaveDialogViewModelLoadingMetadata => new List<OptionalAttributes>
        {
            OptionalAttributes.Is_Container,
            OptionalAttributes.Profile,
            OptionalAttributes.Title,
            OptionalAttributes.Is_Folder,
            OptionalAttributes.Path,
            OptionalAttributes.Email_Attachments,
            OptionalAttributes.Is_Private,
            OptionalAttributes.Custom_4,
            OptionalAttributes.Workflow_Status
        };

        /// <summary>
        /// Thirteen entries, the second longest list after AllInfo. It asks for OnHoldState and
        /// Create_Date together, which no other list here does.
        /// </summary>
        public static List<OptionalAttributes> VersionInformationDialogViewModelLoadDocumentInformation => new List<OptionalAttributes>
        {
            OptionalAttributes.Profile,
            OptionalAttributes.Is_Container,
            OptionalAttributes.Is_Folder,
            OptionalAttributes.Title,
            OptionalAttributes.Path,
            OptionalAttributes.Is_Private,
            OptionalAttributes.Email_Counterparty_Addresses,
            OptionalAttributes.File_Type,
            OptionalAttributes.Workflow_Status,
            OptionalAttributes.Create_Date,
            OptionalAttributes.Email_Attachments,
            OptionalAttributes.OnHoldState,
            OptionalAttributes.Echoing_Permessions
        };

        /// <summary>
        /// Eight entries. It includes OnHoldState, which appears in only three lists in this class.
        /// </summary>
        public static List<OptionalAttributes> VersionsDetailDialogViewModelGetDocumentInfo => new List<OptionalAttributes>
        {
            OptionalAttributes.Is_Folder,
            OptionalAttributes.Profile,
            OptionalAttributes.Is_Private,
            OptionalAttributes.Workflow_Status,
            OptionalAttributes.Email_Attachments,
            OptionalAttributes.Title,
            OptionalAttributes.OnHoldState,
            OptionalAttributes.Echoing_Permessions
        };

        /// <summary>
        /// Six entries, with no Email_Attachments.
        /// EchoingServiceAdapterGetDocumentEchoInfoWithUpdatedIsOfficialFlag is this list plus
        /// Email_Attachments.
        /// </summary>
        public static List<OptionalAttributes> SaveOperationHelperGetDocumentProfile => new List<OptionalAttributes>
        {
            OptionalAttributes.Profile,
            OptionalAttributes.Is_Container,
            OptionalAttributes.Is_Folder,
            OptionalAttributes.Title,
            OptionalAttributes.Workflow_Status,
            OptionalAttributes.Path
        };

        public static List<OptionalAttributes> EchoingServiceAdapterGetDocumentEchoInfoWithUpdatedIsOfficialFlag => new List<OptionalAttributes>
        {
            OptionalAttributes.Profile,
            OptionalAttributes.Is_Container,
            OptionalAttributes.Is_Folder,
            OptionalAttributes.Title,
            OptionalAttributes.Workflow_Status,
            OptionalAttributes.Path,
            OptionalAttributes.Email_Attachments
        };

        /// <summary>
        /// A single entry: only Title is asked for.
        /// </summary>
        public static List<OptionalAttributes> ZentaNorAdapterLocations => new List<OptionalAttributes>
        {
            OptionalAttributes.Title
        };

        public static List<OptionalAttributes> CompareDocumentLoadingStrategyDocumentInfo => new List<OptionalAttributes>
        {
            OptionalAttributes.Title,
            OptionalAttributes.Is_Container,
            OptionalAttributes.File_Type,
            OptionalAttributes.Is_Folder,
            OptionalAttributes.Profile,
            OptionalAttributes.Email_Attachments
        };

        /// <summary>
        /// Same two values as ZentaNorAdapterFavoriteAndRecentWorkspaces, in the same order.
        /// </summary>
        public static List<OptionalAttributes> CabinetTopLevelFolders => new List<OptionalAttributes>
        {
            OptionalAttributes.Profile,
            OptionalAttributes.Email_Attachments
        };

        public static List<OptionalAttributes> DocumentInfoForEmailLinks => new List<OptionalAttributes>
        {
            OptionalAttributes.Profile,
            OptionalAttributes.Is_Folder,
            OptionalAttributes.Title
        };

        public static List<OptionalAttributes> DocumentClassificationInfo => new List<OptionalAttributes>
        {
            OptionalAttributes.Echoing_Permessions,
            OptionalAttributes.Email_Attachments
        };

        public static List<OptionalAttributes> DefaultChangeVersionLabelAttributes => new List<OptionalAttributes>
        {
            OptionalAttributes.Profile,
            OptionalAttributes.Is_Folder
        };

        /// <summary>
        /// Five entries. ValidateProfileAttributes holds three of these values, in a different
        /// order.
        /// </summary>
        public static List<OptionalAttributes> DocumentApplicationAddInBaseCheckDocumentProfileIsFilled => new List<OptionalAttributes>
        {
            OptionalAttributes.Profile,
            OptionalAttributes.Is_Container,
            OptionalAttributes.Workflow_Status,
            OptionalAttributes.Title,
            OptionalAttributes.Is_Private
        };

        public static List<OptionalAttributes> ValidateProfileAttributes => new List<OptionalAttributes>
        {
            OptionalAttributes.Is_Container,
            OptionalAttributes.Profile,
            OptionalAttributes.Title
        };

        public static List<OptionalAttributes> OutlookAddInInsertRecentFile => new List<OptionalAttributes>
        {
            OptionalAttributes.Profile,
            OptionalAttributes.Is_Folder,
            OptionalAttributes.Title,
            OptionalAttributes.Email_Attachments,
            OptionalAttributes.File_Type
        };

        /// <summary>
        /// Already holds both Echoing_Actions and Is_Private. Passing it to
        /// AddAttributesToCheckDeletedDocumentOrVersion with true therefore leaves it at four
        /// entries.
        /// </summary>
        public static List<OptionalAttributes> CheckDocumentIsDeleted => new List<OptionalAttributes>
        {
            OptionalAttributes.Profile,
            OptionalAttributes.Is_Folder,
            OptionalAttributes.Echoing_Actions,
            OptionalAttributes.Is_Private
        };

        public static List<OptionalAttributes> DocumentCopyInfo => new List<OptionalAttributes>
        {
            OptionalAttributes.Profile,
            OptionalAttributes.Is_Folder,
            OptionalAttributes.Version,
            OptionalAttributes.Title,
            OptionalAttributes.Area,
            OptionalAttributes.Is_Private
        };

        /// <summary>
        /// The only list that includes Has_Child_Folder. It does not ask for Profile.
        /// </summary>
        public static List<OptionalAttributes> LocationsTree => new List<OptionalAttributes>
        {
            OptionalAttributes.Title,
            OptionalAttributes.Custom_4,
            OptionalAttributes.Workflow_Status,
            OptionalAttributes.Has_Child_Folder,
            OptionalAttributes.Email_Attachments
        };

        /// <summary>
        /// A single entry. Attachments is a different enum value from Email_Attachments, and only
        /// this list uses it.
        /// </summary>
        public static List<OptionalAttributes> DocumentAttachments => new List<OptionalAttributes>
        {
            OptionalAttributes.Attachments
        };

        public static List<OptionalAttributes> DocumentCopy => new List<OptionalAttributes>
        {
            OptionalAttributes.Is_Folder,
            OptionalAttributes.Workflow_Status,
            OptionalAttributes.Email_Attachments,
            OptionalAttributes.Profile,
            OptionalAttributes.File_Type,
            OptionalAttributes.Is_Container
        };

        /// <summary>
        /// Extension method that changes baseAttributes itself rather than a copy, and returns that
        /// same object so the call can be chained straight onto a property read. Use it on a fresh
        /// list from one of the properties above. A list shared elsewhere would keep the two extra
        /// values once they are added.
        /// </summary>
        public static List<OptionalAttributes> AddAttributesToCheckDeletedDocumentOrVersion(this List<OptionalAttributes> baseAttributes, bool checkDeletedDocumentOrVersion)
        {
            // When the flag is false, the list is returned untouched; a null list is then passed
            // back as null without an exception.
            if (checkDeletedDocumentOrVersion)
            {
                // Echoing_Actions is checked before Is_Private, and each missing value is appended
                // to the end. For example, ContainerSelection with true grows from six to eight
                // entries, ending in Echoing_Actions and then Is_Private. EchoingObtainDocument
                // already contains Is_Private, so it gains only Echoing_Actions and goes from
                // eleven to twelve. A null list throws NullReferenceException on this call.
                AddAttributesIfNotExists(baseAttributes, OptionalAttributes.Echoing_Actions);
                AddAttributesIfNotExists(baseAttributes, OptionalAttributes.Is_Private);
            }

            return baseAttributes;
        }

        /// <summary>
        /// Appends attributeToAdd only when it is not already present, so repeated calls never add
        /// a duplicate. The check is a linear scan by enum equality, which stays cheap for lists of
        /// this size. Calling it on a null list throws NullReferenceException.
        /// </summary>
        public static void AddAttributesIfNotExists(List<OptionalAttributes> baseAttributes, OptionalAttributes attributeToAdd)
        {
            // List.Contains compares the enum values directly. An existing entry anywhere in the
            // list blocks the add, and an empty list always takes the add.
            if (!baseAttributes.Contains(attributeToAdd))
            {
                baseAttributes.Add(attributeToAdd);
            }
        }
    }
}
