// Stand-in for Nancy: the engine that takes a request through the pipelines, finds the module and route that answer it,
// turns what the route returns into a response, and hands error status codes to the status code handlers.
// Static files under Content/, the in-process session and the anti-forgery token cookie are served here too.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Nancy.Bootstrapper;
using Nancy.ErrorHandling;
using Nancy.Responses;
using Nancy.Responses.Negotiation;
using Nancy.Security;
using Nancy.Session;
using Nancy.ViewEngines;

namespace Nancy
{
    internal sealed class NancyEngine : INancyEngine
    {
        private readonly IPipelines applicationPipelines;
        private readonly IList<Type> moduleTypes;
        private readonly Func<Type, NancyContext, NancyModule> getModule;
        private readonly IList<IStatusCodeHandler> statusCodeHandlers;
        private readonly Action<IPipelines, NancyContext> requestStartup;
        private readonly IViewRenderer viewRenderer;
        private readonly string rootPath;
        private readonly object routesLock = new object();
        private List<(Type ModuleType, int Index, Route Route)> routes;

        public NancyEngine(IPipelines applicationPipelines, IList<Type> moduleTypes, Func<Type, NancyContext, NancyModule> getModule,
            IList<IStatusCodeHandler> statusCodeHandlers, Action<IPipelines, NancyContext> requestStartup, IViewRenderer viewRenderer, string rootPath)
        {
            this.applicationPipelines = applicationPipelines;
            this.moduleTypes = moduleTypes;
            this.getModule = getModule;
            this.statusCodeHandlers = statusCodeHandlers;
            this.requestStartup = requestStartup;
            this.viewRenderer = viewRenderer;
            this.rootPath = rootPath;
        }

        public NancyContext HandleRequest(Request request, Action<NancyContext> preRequest)
        {
            var context = new NancyContext { Request = request };
            preRequest?.Invoke(context);
            var newSession = InProcSessions.Load(context);
            // Every request gets an anti-forgery token and, when it has none, a NCSRF cookie,
            // whereas Nancy issues the token only after Csrf.Enable has been called on the
            // pipelines.
            var newToken = Csrf.Load(context);

            var pipelines = new Pipelines(applicationPipelines);
            try
            {
                context.Response = StaticContent(context);
                if (context.Response == null)
                {
                    requestStartup(pipelines, context);
                    context.Response = pipelines.BeforeRequest.Invoke(context) ?? Dispatch(context);
                    pipelines.AfterRequest.Invoke(context);
                }
            }
            catch (Exception exception)
            {
                Trace.TraceError($"{request.Method} {request.Path}: {exception}");
                var handled = pipelines.OnError.Invoke(context, exception);
                context.Response = handled != null ? ToResponse(handled, context) : new Response { StatusCode = HttpStatusCode.InternalServerError };
            }

            var statusCode = context.Response.StatusCode;
            statusCodeHandlers.FirstOrDefault(handler => handler.HandlesStatusCode(statusCode, context))?.Handle(statusCode, context);

            if (newSession != null)
                context.Response.Cookies.Add(newSession);
            if (newToken != null)
                context.Response.Cookies.Add(newToken);
            return context;
        }

        private Response Dispatch(NancyContext context)
        {
            var request = context.Request;
            var method = request.Method == "HEAD" ? "GET" : request.Method;
            var matches = Routes(context)
                .Select(entry => (entry.ModuleType, entry.Index, entry.Route, Parameters: entry.Route.Pattern.Match(request.Path)))
                .Where(entry => entry.Parameters != null)
                .ToList();
            if (matches.Count == 0)
                return new Response { StatusCode = HttpStatusCode.NotFound };

            var chosen = matches
                .Where(entry => entry.Route.Method == method && (entry.Route.Condition == null || entry.Route.Condition(context)))
                .OrderByDescending(entry => entry.Route.Pattern.LiteralSegments)
                .FirstOrDefault();
            if (chosen.Route == null)
                return new Response { StatusCode = HttpStatusCode.MethodNotAllowed };

            var module = getModule(chosen.ModuleType, context);
            module.Context = context;
            context.Module = module;
            context.Parameters = chosen.Parameters;

            var response = module.Before.Invoke(context);
            if (response == null)
            {
                try
                {
                    response = ToResponse(module.Routes[chosen.Index].Action(chosen.Parameters), context);
                }
                catch (Exception exception)
                {
                    var handled = module.OnError.Invoke(context, exception);
                    if (handled == null)
                        throw;
                    response = ToResponse(handled, context);
                }
            }

            context.Response = response;
            module.After.Invoke(context);
            return context.Response;
        }

        // The route table is read once from one instance of each module; each request gets a module of its own.
        private List<(Type ModuleType, int Index, Route Route)> Routes(NancyContext context)
        {
            lock (routesLock)
            {
                return routes ?? (routes = moduleTypes
                    .SelectMany(type => getModule(type, context).Routes.Select((route, index) => (type, index, route)))
                    .ToList());
            }
        }

        private Response ToResponse(object result, NancyContext context)
        {
            switch (result)
            {
                case null:
                    return new Response();
                case Response response:
                    return response;
                case HttpStatusCode statusCode:
                    return statusCode;
                case int statusCode:
                    return statusCode;
                case string text:
                    return text;
                case DynamicDictionaryValue value:
                    return ToResponse(value.Value, context);
                // The request's Accept header is never consulted here, unlike Nancy's negotiator,
                // which picks the response format from it.
                case Negotiator negotiator when negotiator.ViewName != null:
                    return viewRenderer.RenderView(context, negotiator.ViewName, negotiator.Model);
                case Negotiator negotiator:
                    return new JsonResponse(negotiator.Model);
                default:
                    return new JsonResponse(result);
            }
        }

        private Response StaticContent(NancyContext context)
        {
            var request = context.Request;
            var path = request.Path;
            if ((request.Method != "GET" && request.Method != "HEAD") ||
                !(path.StartsWith("/Content/", StringComparison.OrdinalIgnoreCase) || path.Equals("/favicon.ico", StringComparison.OrdinalIgnoreCase)))
                return null;

            var root = Path.GetFullPath(rootPath);
            var file = Path.GetFullPath(Path.Combine(root, path.TrimStart('/').Replace('/', Path.DirectorySeparatorChar)));
            if (!file.StartsWith(root, StringComparison.OrdinalIgnoreCase) || !File.Exists(file))
                return new Response { StatusCode = HttpStatusCode.NotFound };

            return new Response
            {
                ContentType = System.Web.MimeMapping.GetMimeMapping(file),
                Contents = stream =>
                {
                    using (var content = File.OpenRead(file))
                        content.CopyTo(stream);
                },
            };
        }
    }
}
