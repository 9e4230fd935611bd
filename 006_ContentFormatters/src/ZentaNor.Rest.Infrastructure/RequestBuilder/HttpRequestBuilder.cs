/*
 * Accumulates everything that describes one HTTP request (method, path parts, query and body
 * parameters, headers, message properties, an optional content formatter) and hands itself to the
 * HttpRequest that Build creates. Nothing becomes a message until CreateMessage runs, which
 * happens on each send, so changes to the builder after Build still affect later sends.
 * GetRelativeUri composes a version prefix, the controller's base path, the added parts and the
 * query into a path relative to the client's base address.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using ZentaNor.Rest.Client.Helpers;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Infrastructure.ContentFormatters;
using ZentaNor.Rest.Infrastructure.Interfaces;

namespace ZentaNor.Rest.Infrastructure.RequestBuilder
{
    /// <summary>
    /// Collects what a controller says of one request: version and base path, path parts, query, body, headers.
    /// The path is relative to the client's API address (https://api.host/v1/).
    /// </summary>
    public class HttpRequestBuilder : IRequestBuilder
    {
        private readonly IClientData clientData;
        /// <summary>
        /// Path segments in the order added; they are joined with single slashes when the URI is
        /// built.
        /// </summary>
        private readonly List<string> uriParts = new List<string>();
        private readonly List<IRequestParameter> queryParameters = new List<IRequestParameter>();
        private readonly List<IRequestParameter> bodyParameters = new List<IRequestParameter>();
        /// <summary>
        /// A list, not a dictionary, so one header name can be added several times with different
        /// values.
        /// </summary>
        private readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();
        private IControllerMetadata controller;
        /// <summary>
        /// GET unless SetMethod is called.
        /// </summary>
        private HttpMethod method = HttpMethod.Get;
        /// <summary>
        /// When null, body parameters are sent form URL-encoded.
        /// </summary>
        private IContentFormatter contentFormatter;

        public HttpRequestBuilder(IClientData clientData)
        {
            this.clientData = clientData;
        }

        public IRequestBuilder SetInitialData(IControllerMetadata controllerMetadata)
        {
            controller = controllerMetadata;
            return this;
        }

        public IRequestBuilder SetMethod(HttpMethod httpMethod)
        {
            method = httpMethod;
            return this;
        }

        public IRequestBuilder AddUriPart(string part)
        {
            uriParts.Add(part);
            return this;
        }

        public IRequestBuilder AddDoubleEncodedUriPart(string part)
        {
            // The part is encoded here, and the Uri built from the path may escape it again, hence
            // the double encoding.
            uriParts.Add(UrlEncodingHelper.GetUrlEncodedAttributeValue(part));
            return this;
        }

        public IRequestBuilder AddQueryParameter(IRequestParameter parameter)
        {
            queryParameters.Add(parameter);
            return this;
        }

        public IRequestBuilder AddBodyParameter(IRequestParameter parameter)
        {
            bodyParameters.Add(parameter);
            return this;
        }

        public IRequestBuilder AddBodyParameter(IEnumerable<IRequestParameter> parameters)
        {
            bodyParameters.AddRange(parameters);
            return this;
        }

        public IRequestBuilder AddHeader(string name, string value)
        {
            headers.Add(new KeyValuePair<string, string>(name, value));
            return this;
        }

        public IRequestBuilder AddRequestProperty(string name, object value)
        {
            // Set by name, so adding the same property name again replaces the earlier value.
            properties[name] = value;
            return this;
        }

        public IRequestBuilder SetContentFormatter(IContentFormatter formatter)
        {
            contentFormatter = formatter;
            return this;
        }

        public IRequest<TResult> Build<TResult>()
        {
            // The request holds this builder, not a snapshot of its state.
            return new HttpRequest<TResult>(this, clientData);
        }

        /// <summary>Creates the message; called for each sending, so that a request can be sent again.</summary>
        internal HttpRequestMessage CreateMessage()
        {
            // Relative URI: the client's BaseAddress completes it when the message is sent.
            var message = new HttpRequestMessage(method, new Uri(GetRelativeUri(), UriKind.Relative));

            // A body is created only when there are body parameters or a formatter was set;
            // otherwise the message has no content.
            if (bodyParameters.Any() || contentFormatter != null)
            {
                // A set formatter gets the list even when it is empty.
                message.Content = (contentFormatter ?? new FormUrlEncodedFormatter()).GetContent(bodyParameters);
            }

            foreach (var header in headers)
            {
                // Headers the request collection refuses, such as content headers like
                // Content-Type, go to the content; with no content they are dropped.
                if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value))
                {
                    message.Content?.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }

            foreach (var property in properties)
            {
                // Copied into the message's property bag so handlers in the client's pipeline can
                // read them.
                message.Properties[property.Key] = property.Value;
            }

            return message;
        }

        internal string GetRelativeUri()
        {
            // Example: V2, base part "/files/", parts "abc" and "content", query q = "a b" give
            // "../v2/files/abc/content?q=a%20b"; against a base ending in "/v1/" the "../" step
            // swaps the version segment.
            var uri = new StringBuilder(GetVersionPart(controller?.ApiVersion ?? ApiVersion.Undefined));
            // Null or empty parts are skipped, so a controller without a base part adds no empty
            // segment.
            var parts = new[] { controller?.BaseUrlPart }.Concat(uriParts).Where(part => !string.IsNullOrEmpty(part));
            // Slashes are trimmed from each part's ends so joining never produces doubled or
            // missing separators.
            uri.Append(string.Join("/", parts.Select(part => part.Trim('/'))));

            // Parameters that are null or whose text is null are left out; names go in as given,
            // values are escaped unless flagged as already encoded.
            var query = queryParameters
                .Where(parameter => parameter?.StringValue != null)
                .Select(parameter => parameter.Name + "=" + (parameter.IsEncoded ? parameter.StringValue : Uri.EscapeDataString(parameter.StringValue)))
                .ToList();
            // No "?" is appended when every parameter was left out.
            if (query.Any())
            {
                uri.Append('?').Append(string.Join("&", query));
            }

            return uri.ToString();
        }

        // The client's base address is the API address of the host, with its own version (https://api.host/v1/):
        // an undefined version keeps it, the others replace it.
        private static string GetVersionPart(ApiVersion apiVersion)
        {
            // NdThreadV2 uses the same path as V2; Undefined and any unlisted version give no
            // prefix.
            switch (apiVersion)
            {
                case ApiVersion.V1:
                    return "../v1/";
                case ApiVersion.V2:
                case ApiVersion.NdThreadV2:
                    return "../v2/";
                case ApiVersion.V3:
                    return "../v3/";
                default:
                    return string.Empty;
            }
        }
    }
}
