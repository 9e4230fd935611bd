using System.Runtime.Serialization;

namespace ZentaNor.Rest.Contracts.Enums
{
    /// <summary>
    /// enum of operation service returned statuses
    /// </summary>
    [DataContract]
    public enum OperationStatus
    {
        [EnumMember]
        Successful,
        [EnumMember]
        Unauthenticated,
        [EnumMember]
        ConnectionIssue,
        [EnumMember]
        Conflict,
        [EnumMember]
        ConflictHold,
        [EnumMember]
        ConflictCheckedOut,
        [EnumMember]
        ConflictLocked,
        [EnumMember]
        ConflictSigned,
        [EnumMember]
        ConflictArchived,
        [EnumMember]
        ConflictEmail,
        [EnumMember]
        ConflictSelfCheckedOut,
        [EnumMember]
        EntityNotFound,
        [EnumMember]
        Canceled,
        [EnumMember]
        ConflictLimit,
        [EnumMember]
        PreconditionFailed,
        [EnumMember]
        ConflictNonEditable,
        [EnumMember]
        ConflictDeletionsAreNotPermitted,
        [EnumMember]
        FileTooBig,
        [EnumMember]
        PromptVersionNamingWarning,
        [EnumMember]
        ConflictDocumentLocked,
        [EnumMember]
        ZeroBytesFile = 21,
        [EnumMember]
        DocumentVersionNotFound,
        [EnumMember]
        DocumentNotFound,

    }
}
