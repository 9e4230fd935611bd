/*
 * Parameters with a null StringValue are dropped; an empty one is kept, giving "name=".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using ZentaNor.Rest.Infrastructure.Interfaces;

namespace ZentaNor.Rest.Infrastructure.ContentFormatters
{
    /// <summary>
    /// Body as application/x-www-form-urlencoded: name=value pairs; a parameter without a name is sent as it is.
    /// </summary>
    public class FormUrlEncodedFormatter : IContentFormatter
    {
        public virtual HttpContent GetContent(IEnumerable<IRequestParameter> parameters)
        {
            var pairs = parameters
                .Where(parameter => parameter.StringValue != null)
                .Select(parameter =>
                {
                    // Example: name "q" and value "a b" give "q=a%20b"; IsEncoded leaves the value
                    // as is, and a nameless value is appended raw between the ampersands.
                    var value = parameter.IsEncoded || string.IsNullOrEmpty(parameter.Name)
                        ? parameter.StringValue
                        : Uri.EscapeDataString(parameter.StringValue);
                    return string.IsNullOrEmpty(parameter.Name) ? value : Uri.EscapeDataString(parameter.Name) + "=" + value;
                });

            // Joined with "&", sent as UTF-8.
            return new StringContent(string.Join("&", pairs), Encoding.UTF8, "application/x-www-form-urlencoded");
        }
    }
}
