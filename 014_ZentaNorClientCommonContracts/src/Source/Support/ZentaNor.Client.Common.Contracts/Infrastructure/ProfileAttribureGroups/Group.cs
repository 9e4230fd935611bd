/*
 * A named attribute group. The constructor starts it with no attributes, an empty name and
 * IsExpanded true, so new groups begin expanded.
 */
using System.Collections.Generic;

namespace ZentaNor.Client.Common.Contracts.Infrastructure.ProfileAttribureGroups
{
    public class Group
    {
        public Group()
        {
            GroupedAttributes = new List<GroupedProfileAttribute>();
            Name = string.Empty;
            IsExpanded = true;
        }
        public List<GroupedProfileAttribute> GroupedAttributes { get; set; }
        public string Name { get; set; }
        public bool IsExpanded { get; set; }
    }
}
