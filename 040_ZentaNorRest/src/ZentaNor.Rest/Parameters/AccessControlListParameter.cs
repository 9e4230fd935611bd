/*
 * Carries a permission list as the "acl" parameter, serialized to JSON by Json.NET. A null list
 * yields an empty string rather than "null".
 */
using System.Collections.Generic;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Infrastructure.RequestParameters;
using Newtonsoft.Json;

namespace ZentaNor.Rest.V1.Parameters
{
    public class AccessControlListParameter: RequestParameter<string>
    {
        public AccessControlListParameter() : base("acl", default, false) { }

        public AccessControlListParameter SetPermissions(IEnumerable<NdDocumentPermission> permissions)
        {
            if (permissions != null)
            {
                var settings = new JsonSerializerSettings
                {
                    DateFormatHandling = DateFormatHandling.MicrosoftDateFormat, 
                    DateTimeZoneHandling = DateTimeZoneHandling.Utc
                };

                // Writes indented JSON, with dates in the Microsoft "\/Date(ms)\/" form and
                // normalised to UTC.
                Value = JsonConvert.SerializeObject(permissions, Formatting.Indented, settings);
            }
            else
            {
                Value = string.Empty;
            }
            
            return this;
        }
    }
}
