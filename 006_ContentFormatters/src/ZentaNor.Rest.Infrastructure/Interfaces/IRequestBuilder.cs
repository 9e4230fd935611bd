/*
 * Fluent contract for describing one request step by step: each call returns the builder so calls
 * can chain, and Build turns the gathered data into a request that can be sent.
 */
using System.Collections.Generic;
using System.Net.Http;

namespace ZentaNor.Rest.Infrastructure.Interfaces
{
    public interface IRequestBuilder
    {
        IRequestBuilder SetInitialData(IControllerMetadata controller);

        IRequestBuilder SetMethod(HttpMethod method);

        IRequestBuilder AddUriPart(string part);

        IRequestBuilder AddDoubleEncodedUriPart(string part);

        IRequestBuilder AddQueryParameter(IRequestParameter parameter);

        IRequestBuilder AddBodyParameter(IRequestParameter parameter);

        IRequestBuilder AddBodyParameter(IEnumerable<IRequestParameter> parameters);

        IRequestBuilder AddHeader(string name, string value);

        IRequestBuilder AddRequestProperty(string name, object value);

        IRequestBuilder SetContentFormatter(IContentFormatter formatter);

        /// <summary>
        /// In the shown implementation the built request reads the builder again on every send, so
        /// later calls on the builder still change what is sent.
        /// </summary>
        IRequest<TResult> Build<TResult>();
    }
}
