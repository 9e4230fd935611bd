using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Http;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using ZentaNor.Rest.Infrastructure.Interfaces;

namespace ZentaNor.Rest.Infrastructure.ContentFormatters
{
    /// <summary>
    /// Body as one JSON object: a named parameter becomes a property, the properties of a parameter without a name
    /// (a whole request model) are merged into the object.
    /// </summary>
    public class JsonMultiObjectFormatter : IContentFormatter
    {
        /// <summary>
        /// This cache is shared by all instances and subclasses. Every parameter type needs a
        /// public property named Value.
        /// </summary>
        private static readonly ConcurrentDictionary<System.Type, PropertyInfo> valueProperties = new ConcurrentDictionary<System.Type, PropertyInfo>();

        public virtual HttpContent GetContent(IEnumerable<IRequestParameter> parameters)
        {
            var serializer = JsonSerializer.Create(GetSerializerSettings());
            var body = new JObject();

            foreach (var parameter in parameters)
            {
                PropertyInfo valueProperty;
                AddPropertyInfoToDictionary(parameter, out valueProperty);
                var value = valueProperty.GetValue(parameter);
                // A null value stays an explicit JSON null, even though the settings drop nulls
                // inside serialized objects.
                var token = value == null ? JValue.CreateNull() : JToken.FromObject(value, serializer);

                // The properties of a nameless model join the body. On a name clash, Merge's
                // defaults apply: nested objects merge and arrays concatenate.
                if (string.IsNullOrEmpty(parameter.Name) && token is JObject model)
                {
                    body.Merge(model);
                }
                else
                {
                    // A nameless non-object value goes under the property "". A later parameter
                    // with the same name replaces an earlier one.
                    body[parameter.Name ?? string.Empty] = token;
                }
            }

            return new StringContent(body.ToString(Formatting.None), Encoding.UTF8, "application/json");
        }

        /// <summary>
        /// Enums are written as names, and null members are omitted. Subclasses use the same
        /// settings.
        /// </summary>
        protected virtual JsonSerializerSettings GetSerializerSettings()
        {
            return new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
                Converters = { new StringEnumConverter() }
            };
        }

        /// <summary>Finds the Value property of the parameter's type, keeping it for the next parameters of that type.</summary>
        protected void AddPropertyInfoToDictionary(IRequestParameter parameter, out PropertyInfo valueProperty)
        {
            valueProperty = valueProperties.GetOrAdd(parameter.GetType(), type => type.GetProperty("Value"));
        }
    }
}
