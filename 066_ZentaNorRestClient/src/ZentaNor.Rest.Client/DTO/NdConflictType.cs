using System.Runtime.Serialization;

namespace ZentaNor.Rest.Client.DTO
{
    /// <summary>
    ///     NdConflictType
    /// </summary>
    [DataContract(Name = "ConflictType")]
    public enum NdConflictType
    {
        /// <summary>
        ///     The hold
        /// </summary>
        [EnumMember]
        Hold = 0,

        /// <summary>
        ///     The checked out
        /// </summary>
        [EnumMember]
        CheckedOut = 1,

        /// <summary>
        ///     The locked
        /// </summary>
        [EnumMember]
        Locked = 2,

        /// <summary>
        ///     The signed
        /// </summary>
        [EnumMember]
        Signed = 3,

        /// <summary>
        ///     The archived
        /// </summary>
        [EnumMember]
        Archived = 4,

        /// <summary>
        ///     The email
        /// </summary>
        [EnumMember]
        Email = 5,

        /// <summary>
        ///     The limit
        /// </summary>
        [EnumMember]
        Limit = 6,

        /// <summary>
        ///     The editing is not permitted
        /// </summary>
        [EnumMember]
        NonEditable = 7,

        /// <summary>
        ///     The deletions are not permitted
        /// </summary>
        [EnumMember]
        DeletionsAreNotPermitted = 8,

        /// <summary>
        ///     The other
        /// </summary>
        [EnumMember]
        Other = 9,

        /// <summary>
        ///     The document locked
        /// </summary>
        [EnumMember]
        DocumentLocked = 10,

        /// <summary>
        ///     The deleted
        /// </summary>
        [EnumMember]
        Deleted = 11
    }
}
