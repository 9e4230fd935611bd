using System.Runtime.Serialization;

namespace ZentaNor.Rest.Contracts.Enums.V1
{
    /// <summary>
    ///     NdLookupColumnName
    /// </summary>
    [DataContract(Name = "LookupColumnName")]
    public enum NdLookupColumnName
    {
        /// <summary>
        ///     The key
        /// </summary>
        [EnumMember]
        [StringValue("key")]
        Key = 0,

        /// <summary>
        ///     The description
        /// </summary>
        [EnumMember]
        [StringValue("description")]
        Description = 1,

        /// <summary>
        ///     The parent
        /// </summary>
        [EnumMember]
        [StringValue("parent")]
        Parent = 2,

        /// <summary>
        ///     The hold
        /// </summary>
        [EnumMember]
        [StringValue("hold")]
        Hold = 3,

        /// <summary>
        ///     The closed
        /// </summary>
        [EnumMember]
        [StringValue("closed")]
        Closed = 4,

        /// <summary>
        ///     The default
        /// </summary>
        [EnumMember]
        [StringValue("defaulting")]
        Defaulting = 5,

        /// <summary>
        ///     The type
        /// </summary>
        [EnumMember]
        [StringValue("type")]
        Type = 6,

        /// <summary>
        ///     The access
        /// </summary>
        [EnumMember]
        [StringValue("access")]
        Access = 7,

        /// <summary>
        ///     The user
        /// </summary>
        [EnumMember]
        [StringValue("user")]
        User = 8
    }
}
