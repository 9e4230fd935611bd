// Stand-in for Nancy 2.x: NancyModule with the route methods of Nancy 2 (Get("/path/{id}", args => ..., condition, name))
// and their generic and asynchronous forms. What an action returns is taken as it comes; a task is waited for and its
// result answers. Its context, Response formatters and Before/After/OnError hooks are those of the Nancy 1.x stand-in.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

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
            Response = new DefaultResponseFormatter(() => Context);
        }

        public string ModulePath { get; }

        public NancyContext Context { get; set; }

        public Request Request => Context?.Request;

        public IResponseFormatter Response { get; }

        public BeforePipeline Before { get; set; } = new BeforePipeline();

        public AfterPipeline After { get; set; } = new AfterPipeline();

        public ErrorPipeline OnError { get; set; } = new ErrorPipeline();

        /// <summary>
        /// The name argument is ignored here, as in every route method of this stub, because
        /// AddRoute takes no name; Nancy keeps it as the route's name.
        /// </summary>
        public void Get(string path, Func<dynamic, object> action, Func<NancyContext, bool> condition = null, string name = null) => AddRoute("GET", path, condition, action);

        public void Get(string path, Func<dynamic, Task<object>> action, Func<NancyContext, bool> condition = null, string name = null) => AddRoute("GET", path, condition, action);

        public void Get<T>(string path, Func<dynamic, T> action, Func<NancyContext, bool> condition = null, string name = null) => AddRoute("GET", path, condition, args => action(args));

        public void Post(string path, Func<dynamic, object> action, Func<NancyContext, bool> condition = null, string name = null) => AddRoute("POST", path, condition, action);

        public void Post(string path, Func<dynamic, Task<object>> action, Func<NancyContext, bool> condition = null, string name = null) => AddRoute("POST", path, condition, action);

        public void Delete(string path, Func<dynamic, object> action, Func<NancyContext, bool> condition = null, string name = null) => AddRoute("DELETE", path, condition, action);

        private void AddRoute(string method, string path, Func<NancyContext, bool> condition, Func<dynamic, object> action) =>
            Routes.Add(new Route(method, ModulePath + "/" + path.Trim('/'), condition, args => Result(action(args))));

        private static object Result(object result)
        {
            while (result is Task task)
            {
                // This stub blocks the calling thread on the task, whereas Nancy awaits a route's
                // task within its asynchronous pipeline.
                task.GetAwaiter().GetResult();
                result = task.GetType().GetProperty(nameof(Task<object>.Result))?.GetValue(task);
            }

            return result;
        }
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
