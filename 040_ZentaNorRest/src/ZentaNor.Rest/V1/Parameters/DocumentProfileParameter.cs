/*
 * Builds the profile request parameter as JSON text of document attributes. The text is filled in
 * after construction through SetAttributes, which returns the same instance so calls can be
 * chained.
 */
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Infrastructure.RequestParameters;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace ZentaNor.Rest.V1.Parameters
{
    public class DocumentProfileParameter : RequestParameter<string>
    {
        public DocumentProfileParameter() : base("profile", null)
        {
        }

        public DocumentProfileParameter SetAttributes(IEnumerable<NdDocumentAttribute> attributes)
        {
            if (attributes != null)
            {
                // Dates are converted to UTC and written in the Microsoft JSON form,
                // \/Date(milliseconds)\/, and the output is indented.
                var serializeSettings = new JsonSerializerSettings
                {
                    DateFormatHandling = DateFormatHandling.MicrosoftDateFormat,
                    DateTimeZoneHandling = DateTimeZoneHandling.Utc
                };

                Value = JsonConvert.SerializeObject(
                    attributes,
                    Newtonsoft.Json.Formatting.Indented,
                    serializeSettings
                );
            }
            else
            {
                // A null list gives an empty string rather than null.
                Value = string.Empty;
            }

            return this;
        }
    }
}
