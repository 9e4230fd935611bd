namespace ZentaNor.Rest.Contracts.Models.V2
{
    /// <summary>Rights of a user or group on an item (an entry of its access list).</summary>
    public class Permission
    {
        public string Principal { get; set; }

        public string Name { get; set; }

        public bool View { get; set; }

        public bool Edit { get; set; }

        public bool Share { get; set; }

        public bool Administer { get; set; }

        public bool Default { get; set; }

        public bool None { get; set; }

        public bool Persistent { get; set; }
    }
}
