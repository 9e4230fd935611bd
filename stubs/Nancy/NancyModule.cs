// Stand-in for Nancy 1.x: NancyModule with its route builders (Get["/path/{id}"] = parameters => ...), the request's
// context, Response formatters, View[...], ViewBag, Session, model validation result and its Before/After/OnError hooks.
using System;
using System.Collections.Generic;
using Nancy.Bootstrapper;
using Nancy.Responses.Negotiation;
using Nancy.Session;

namespace Nancy
{
    public abstract class NancyModule
    {
        internal readonly List<Route> Routes = new List<Route>();

        protected NancyModule()
            : this(string.Empty)
        {
        }

        protected NancyModule(string modulePath)
        {
            ModulePath = (modulePath ?? string.Empty).TrimEnd('/');
            // Only GET, POST and DELETE builders exist, whereas a Nancy module also has Put,
            // Patch, Head and Options, so routes for those methods can't be declared and such
            // requests get 405 when some other route matches the path, else 404.
            Get = new RouteBuilder("GET", this);
            Post = new RouteBuilder("POST", this);
            Delete = new RouteBuilder("DELETE", this);
            Response = new DefaultResponseFormatter(() => Context);
            View = new ViewRenderer(this);
        }

        public string ModulePath { get; }

        public RouteBuilder Get { get; }

        public RouteBuilder Post { get; }

        public RouteBuilder Delete { get; }

        public NancyContext Context { get; set; }

        public Request Request => Context?.Request;

        public IResponseFormatter Response { get; }

        public ViewRenderer View { get; }

        public dynamic ViewBag => Context?.ViewBag;

        public ISession Session => Request.Session;

        public ModelValidationResult ModelValidationResult { get; set; } = new ModelValidationResult();

        public BeforePipeline Before { get; set; } = new BeforePipeline();

        public AfterPipeline After { get; set; } = new AfterPipeline();

        public ErrorPipeline OnError { get; set; } = new ErrorPipeline();

        public class RouteBuilder
        {
            private readonly string method;
            private readonly NancyModule module;

            public RouteBuilder(string method, NancyModule module)
            {
                this.method = method;
                this.module = module;
            }

            public Func<dynamic, dynamic> this[string path]
            {
                set => this[path, null] = value;
            }

            public Func<dynamic, dynamic> this[string path, Func<NancyContext, bool> condition]
            {
                set => module.Routes.Add(new Route(method, module.ModulePath + "/" + path.Trim('/'), condition, value));
            }
        }

        public class ViewRenderer
        {
            private readonly NancyModule module;

            public ViewRenderer(NancyModule module) => this.module = module;

            public Negotiator this[string viewName] => this[viewName, null];

            public Negotiator this[string viewName, object model] => new Negotiator(module.Context).WithView(viewName).WithModel(model);
        }
    }

    /// <summary>The outcome of validating a bound model; nothing in the suite validates, so it stays valid.</summary>
    public class ModelValidationResult
    {
        public IDictionary<string, IList<string>> Errors { get; } = new Dictionary<string, IList<string>>();

        public bool IsValid => Errors.Count == 0;
    }

    internal sealed class Route
    {
        public Route(string method, string path, Func<NancyContext, bool> condition, Func<dynamic, dynamic> action)
        {
            Method = method;
            Path = path.Length > 1 ? path.TrimEnd('/') : path;
            Condition = condition;
            Action = action;
            Pattern = new RoutePattern(Path);
        }

        public string Method { get; }

        public string Path { get; }

        public Func<NancyContext, bool> Condition { get; }

        public Func<dynamic, dynamic> Action { get; }

        public RoutePattern Pattern { get; }
    }
}

namespace Nancy.Session
{
    public interface ISession
    {
        object this[string key] { get; set; }

        void Delete(string key);
    }
}
