namespace ZentaNor.DocumentImport.Helpers
{
    using System;
    using ZentaNor.DocumentImport.Interfaces;
    using Newtonsoft.Json;

    /// <summary>
    /// Serializes emailMetadata.json.
    /// </summary>
    internal class EmailMetadataJsonSerializer : IEmailMetadataJsonSerializer
    {
        /// <summary>
        /// Json serializer settings.
        /// </summary>
        private JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings
        {
            DateFormatHandling = DateFormatHandling.MicrosoftDateFormat,
            DateTimeZoneHandling = DateTimeZoneHandling.Utc
        };

        /// <summary>
        /// Gets a string containing a JSON representation of the specified object.
        /// </summary>
        /// <param name="jsonObject">The object to be serialized.</param>
        /// <returns>Serialized emailMetadata.json.</returns>
        /// <exception cref="InvalidOperationException">Circular reference detected.</exception>
        /// <exception cref="JsonSerializationException">Error serializing.</exception>
        public string GetJsonString(object jsonObject)
        {
            // A null object yields null rather than the JSON text "null".
            if (jsonObject is null)
            {
                return null;
            }

            // Dates are converted to UTC and then written in Microsoft format. For example
            // 1970-01-01T00:00:01Z is written as "\/Date(1000)\/". The output is indented.
            return JsonConvert.SerializeObject(jsonObject, Formatting.Indented, this.jsonSerializerSettings);
        }
    }
}
