/*
 * Serializes one property value of the first request parameter to JSON string content, using the
 * serializer settings from the inherited multi-object formatter.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using ZentaNor.Rest.Infrastructure.Interfaces;
using Newtonsoft.Json;
using System.Reflection;

namespace ZentaNor.Rest.Infrastructure.ContentFormatters
{
    public class JsonFirstObjectFormatter : JsonMultiObjectFormatter
    {
        public override HttpContent GetContent(IEnumerable<IRequestParameter> parameters)
        {
            PropertyInfo serializableParameter;

            var serializerSettings = GetSerializerSettings();

            // First() throws on an empty parameter list, and any later parameters are ignored.
            AddPropertyInfoToDictionary(parameters.First(), out serializableParameter);

            return new StringContent(JsonConvert.SerializeObject(serializableParameter.GetValue(parameters.First()), serializerSettings));
        }
    }
}
