/*
 * Reports whether any attribute in a list is a workspace attribute that uses a lookup and has a
 * lookup value with Hold set to true. A null or empty list yields false.
 */
using System.Collections.Generic;
using System.Linq;

namespace ZentaNor.Client.Common.Models
{
    public static class ProfileAttributeExtentions
    {
        public static bool HasHold(this List<ProfileAttribute> attributes)
        {
            return attributes != null && attributes.Count > 0 && attributes.Any(attribute =>
                attribute.Definition.UseLookup &&
                attribute.Definition.IsWorkspaceAttribute &&
                attribute.LookupValue != null &&
                attribute.LookupValue.Hold == true);
        }
    }
}
