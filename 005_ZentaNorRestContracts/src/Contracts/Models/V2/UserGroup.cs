namespace ZentaNor.Rest.Contracts.Models.V2
{
    /// <summary>A group of users of a cabinet.</summary>
    public class UserGroup
    {
        /// <summary>
        /// Under default serializer settings, renaming a property changes its JSON name.
        /// </summary>
        public string Id { get; set; }

        public string Name { get; set; }

        public bool External { get; set; }

        public bool Hidden { get; set; }
    }
}
