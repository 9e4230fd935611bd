/*
 * Builds one part per parameter, sending a Stream value as a file part named after the parameter.
 */
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using ZentaNor.Rest.Infrastructure.Interfaces;

namespace ZentaNor.Rest.Infrastructure.ContentFormatters
{
    /// <summary>
    /// Body as multipart/form-data: one part per parameter; a stream value is sent as a file part.
    /// </summary>
    public class MultipartFormatter : IContentFormatter
    {
        public virtual HttpContent GetContent(IEnumerable<IRequestParameter> parameters)
        {
            var content = new MultipartFormDataContent();

            foreach (var parameter in parameters)
            {
                // The Value property is looked up by reflection on every call; a stream is sent
                // with the parameter name as both field name and file name.
                if (parameter.GetType().GetProperty("Value")?.GetValue(parameter) is Stream stream)
                {
                    content.Add(new StreamContent(stream), parameter.Name, parameter.Name);
                }
                else if (parameter.StringValue != null)
                {
                    content.Add(new StringContent(parameter.StringValue), parameter.Name);
                }
            }

            return content;
        }
    }
}
