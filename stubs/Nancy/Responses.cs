// Stand-in for Nancy: the responses a module returns (text, JSON through Newtonsoft.Json, redirect, negotiated model or view).
using System;
using System.IO;
using System.Text;
using Nancy.Responses;
using Newtonsoft.Json;

namespace Nancy
{
    public interface IResponseFormatter
    {
        NancyContext Context { get; }
    }

    internal sealed class DefaultResponseFormatter : IResponseFormatter
    {
        private readonly Func<NancyContext> context;

        public DefaultResponseFormatter(Func<NancyContext> context) => this.context = context;

        public NancyContext Context => context();
    }

    public static class FormatterExtensions
    {
        public static Response AsJson<TModel>(this IResponseFormatter formatter, TModel model, HttpStatusCode statusCode = HttpStatusCode.OK) =>
            new JsonResponse(model) { StatusCode = statusCode };

        public static Response AsText(this IResponseFormatter formatter, string contents, string contentType = "text/plain") =>
            new TextResponse(contents, contentType);

        public static Response AsRedirect(this IResponseFormatter formatter, string location) => new RedirectResponse(location);
    }

    public static class ResponseExtensions
    {
        public static Response WithStatusCode(this Response response, HttpStatusCode statusCode)
        {
            response.StatusCode = statusCode;
            return response;
        }

        public static Response WithStatusCode(this Response response, int statusCode) => response.WithStatusCode((HttpStatusCode)statusCode);
    }
}

namespace Nancy.Responses
{
    public class TextResponse : Response
    {
        public TextResponse(string contents, string contentType = "text/plain")
        {
            ContentType = contentType + "; charset=utf-8";
            var bytes = Encoding.UTF8.GetBytes(contents ?? string.Empty);
            Contents = stream => stream.Write(bytes, 0, bytes.Length);
        }
    }

    public class JsonResponse : Response
    {
        public JsonResponse(object model)
        {
            ContentType = "application/json; charset=utf-8";
            Contents = stream =>
            {
                var writer = new StreamWriter(stream, new UTF8Encoding(false));
                // The default Newtonsoft serializer keeps .NET property names as written, whereas
                // Nancy's own default JSON serializer camel-cases them unless its settings retain
                // casing.
                JsonSerializer.CreateDefault().Serialize(writer, model);
                writer.Flush();
            };
        }
    }

    public class RedirectResponse : Response
    {
        public RedirectResponse(string location)
        {
            StatusCode = HttpStatusCode.SeeOther;
            Headers["Location"] = location;
        }
    }
}

namespace Nancy.Responses.Negotiation
{
    /// <summary>What a route returns when the response is still to be chosen: the view named (rendered as HTML), else the model as JSON.</summary>
    public class Negotiator
    {
        public Negotiator(NancyContext context) => Context = context;

        public NancyContext Context { get; }

        public object Model { get; private set; }

        public string ViewName { get; private set; }

        public Negotiator WithModel(object model)
        {
            Model = model;
            return this;
        }

        public Negotiator WithView(string viewName)
        {
            ViewName = viewName;
            return this;
        }
    }
}
