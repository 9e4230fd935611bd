/*
 * Maps lookup items between the REST model and the client model field by field, shifting dynamic
 * attribute ids by 1000 in each direction; a null input gives null.
 */
using System.Linq;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;

namespace ZentaNor.Client.BusinessLogic.ProfileAttributes
{
    public class LookupItemConverter : ILookupItemConverter
    {
        private const int AttributeIdentifierShift = 1000;

        public LookupItem Convert(NdLookupItem value)
        {
            if (value == null)
            {
                return null;
            }

            var lookupItem = new LookupItem
            {
                Key = value.Key,
                Description = value.Description,
                Defaulting = value.Defaulting,
                Closed = value.Closed,
                Hold = value.Hold,
                Parent = value.Parent,
                ParentDescription = value.ParentDescription,
                DynamicAttributes =
                    value.DynamicAttributes?.Select(stringId =>
                    {
                        // A string that fails to parse leaves intId at 0, so the filter below
                        // drops it. Examples: "1005" becomes 5, while "1000" becomes 0 and "7"
                        // becomes -993, and both of those are dropped.
                        if (int.TryParse(stringId, out int intId))
                        {
                            intId -= AttributeIdentifierShift;
                        }

                        return intId;
                    })
                    .Where(id => id > 0)
                    .ToList()
            };

            return lookupItem;
        }

        public NdLookupItem ConvertBack(LookupItem value)
        {
            if (value == null)
            {
                return null;
            }

            var ndLookupItem = new NdLookupItem
            {
                Key = value.Key,
                Description = value.Description,
                Defaulting = value.Defaulting,
                Closed = value.Closed,
                Hold = value.Hold,
                Parent = value.Parent,
                ParentDescription = value.ParentDescription,
                DynamicAttributes =
                    value.DynamicAttributes?.Select(id => (id + AttributeIdentifierShift).ToString()).ToList()
            };

            return ndLookupItem;
        }
    }
}
