/*
 * Unlike the base formatter, a nameless model is not merged: every parameter is stored under its
 * own name, a later parameter with the same name replacing an earlier one. Nulls inside values are
 * left out by the base settings, while a null value itself becomes an explicit JSON null.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZentaNor.Rest.Infrastructure.Interfaces;

namespace ZentaNor.Rest.Infrastructure.ContentFormatters
{
    /// <summary>
    /// Body as one JSON object holding each parameter under its name.
    /// </summary>
    public class JsonSingleObjectFormatter : JsonMultiObjectFormatter
    {
        public override HttpContent GetContent(IEnumerable<IRequestParameter> parameters)
        {
            var serializer = JsonSerializer.Create(GetSerializerSettings());
            var body = new JObject();

            foreach (var parameter in parameters)
            {
                AddPropertyInfoToDictionary(parameter, out var valueProperty);
                var value = valueProperty.GetValue(parameter);
                body[parameter.Name] = value == null ? JValue.CreateNull() : JToken.FromObject(value, serializer);
            }

            return new StringContent(body.ToString(Formatting.None), Encoding.UTF8, "application/json");
        }
    }
}
