namespace ZentaNor.Rest.Contracts.Models.V2
{
    /// <summary>A group of users with the rights a cabinet gives it by default.</summary>
    public class UserGroupRights : UserGroup
    {
        /// <summary>
        /// The rights sit in the same object as the inherited group fields.
        /// </summary>
        public Permission Rights { get; set; }
    }
}
