using System.Runtime.Serialization;

namespace ZentaNor.Rest.Contracts.Enums.V1
{
    /// <summary>
    ///     NdParentChildLookupColumnName
    /// </summary>
    [DataContract(Name = "ParentChildLookupColumnName")]
    public enum NdParentChildLookupColumnName
    {
        /// <summary>
        ///     The parent key
        /// </summary>
        [EnumMember]
        [StringValue("pKey")]
        ParentKey = 0,

        /// <summary>
        ///     The parent description
        /// </summary>
        [EnumMember]
        [StringValue("pDescription")]
        ParentDescription = 1,

        /// <summary>
        ///     The parent hold
        /// </summary>
        [EnumMember]
        [StringValue("pHold")]
        ParentHold = 2,

        /// <summary>
        ///     The parent closed
        /// </summary>
        [EnumMember]
        [StringValue("pClosed")]
        ParentClosed = 3,

        /// <summary>
        ///     The parent access
        /// </summary>
        [EnumMember]
        [StringValue("pAccess")]
        ParentAccess = 4,

        /// <summary>
        ///     The parent defaulting
        /// </summary>
        [EnumMember]
        [StringValue("pDfaulting")]
        ParentDefaulting = 5,

        /// <summary>
        ///     The parent user
        /// </summary>
        [EnumMember]
        [StringValue("pUser")]
        ParentUser = 6,

        /// <summary>
        ///     The child key
        /// </summary>
        [EnumMember]
        [StringValue("cKey")]
        ChildKey = 7,

        /// <summary>
        ///     The child description
        /// </summary>
        [EnumMember]
        [StringValue("cDescription")]
        ChildDescription = 8,

        /// <summary>
        ///     The child hold
        /// </summary>
        [EnumMember]
        [StringValue("cHold")]
        ChildHold = 9,

        /// <summary>
        ///     The child closed
        /// </summary>
        [EnumMember]
        [StringValue("cClosed")]
        ChildClosed = 10,

        /// <summary>
        ///     The child access
        /// </summary>
        [EnumMember]
        [StringValue("cAccess")]
        ChildAccess = 11,

        /// <summary>
        ///     The child defaulting
        /// </summary>
        [EnumMember]
        [StringValue("cDfaulting")]
        ChildDefaulting = 12,

        /// <summary>
        ///     The child user
        /// </summary>
        [EnumMember]
        [StringValue("cUser")]
        ChildUser = 13
    }
}
