/*
 * Attribute layout for a cabinet: named groups, plus the ids of attributes that belong to no
 * group. The constructor starts both lists empty rather than null.
 */
using System.Collections.Generic;

namespace ZentaNor.Client.Common.Contracts.Infrastructure.ProfileAttribureGroups
{
    public class CabinetGroups
    {
        public CabinetGroups()
        {
            Groups = new List<Group>();
            NonGroupedAttributes = new List<int>();
        }
        public List<Group> Groups { get; set; }
        public List<int> NonGroupedAttributes
        { get; set; }
    }
}
