// Stand-in for Nancy: the request pipelines (Before/After/OnError), module registrations and the bootstrapper the
// application derives from to say how modules and status code handlers are made and what runs at start and per request.
using System;
using System.Collections.Generic;
using System.Linq;
using Nancy.Bootstrapper;
using Nancy.ErrorHandling;
using Nancy.ViewEngines;

namespace Nancy
{
    /// <summary>
    /// Holds the request pipelines as lists of hooks. Before-hooks run in order until one returns a
    /// response, after-hooks all run, and error hooks run until one gives a non-null result.
    /// Copying a pipeline gives a list of its own that can grow without changing the original. On
    /// Initialise, the bootstrapper builds the view renderer and lets ApplicationStartup fill the
    /// pipelines. It then hands modules, status code handlers and the per-request startup to an
    /// engine, which GetEngine returns only after that call.
    /// </summary>
    public class BeforePipeline
    {
        private readonly List<Func<NancyContext, Response>> items = new List<Func<NancyContext, Response>>();

        public void AddItemToStartOfPipeline(Func<NancyContext, Response> item) => items.Insert(0, item);

        public void AddItemToEndOfPipeline(Func<NancyContext, Response> item) => items.Add(item);

        public static BeforePipeline operator +(BeforePipeline pipeline, Func<NancyContext, Response> item)
        {
            pipeline.AddItemToEndOfPipeline(item);
            return pipeline;
        }

        internal BeforePipeline Copy()
        {
            var copy = new BeforePipeline();
            copy.items.AddRange(items);
            return copy;
        }

        /// <summary>The first item that answers ends the request with its response.</summary>
        internal Response Invoke(NancyContext context) => items.Select(item => item(context)).FirstOrDefault(response => response != null);
    }

    public class AfterPipeline
    {
        private readonly List<Action<NancyContext>> items = new List<Action<NancyContext>>();

        public void AddItemToStartOfPipeline(Action<NancyContext> item) => items.Insert(0, item);

        public void AddItemToEndOfPipeline(Action<NancyContext> item) => items.Add(item);

        public static AfterPipeline operator +(AfterPipeline pipeline, Action<NancyContext> item)
        {
            pipeline.AddItemToEndOfPipeline(item);
            return pipeline;
        }

        internal AfterPipeline Copy()
        {
            var copy = new AfterPipeline();
            copy.items.AddRange(items);
            return copy;
        }

        internal void Invoke(NancyContext context) => items.ForEach(item => item(context));
    }

    public class ErrorPipeline
    {
        private readonly List<Func<NancyContext, Exception, dynamic>> items = new List<Func<NancyContext, Exception, dynamic>>();

        public void AddItemToEndOfPipeline(Func<NancyContext, Exception, dynamic> item) => items.Add(item);

        public static ErrorPipeline operator +(ErrorPipeline pipeline, Func<NancyContext, Exception, dynamic> item)
        {
            pipeline.AddItemToEndOfPipeline(item);
            return pipeline;
        }

        internal ErrorPipeline Copy()
        {
            var copy = new ErrorPipeline();
            copy.items.AddRange(items);
            return copy;
        }

        internal object Invoke(NancyContext context, Exception exception) =>
            items.Select(item => (object)item(context, exception)).FirstOrDefault(result => result != null);
    }

    /// <summary>
    /// The bootstrapper an application derives from. By default every NancyModule and IStatusCodeHandler found in the
    /// assemblies that use Nancy is taken; override GetModule to make modules from a container.
    /// </summary>
    public class DefaultNancyBootstrapper : INancyBootstrapper
    {
        private NancyEngine engine;

        protected virtual IEnumerable<ModuleRegistration> Modules => TypeCatalog.Implementations<NancyModule>().Select(type => new ModuleRegistration(type));

        /// <summary>Folder that holds Views/ and Content/.</summary>
        protected virtual string RootPath => AppDomain.CurrentDomain.BaseDirectory;

        protected IViewRenderer ViewRenderer { get; private set; }

        /// <summary>
        /// Needs a public parameterless constructor here, whereas Nancy's DefaultNancyBootstrapper
        /// resolves modules from its TinyIoC container and fills their constructor dependencies.
        /// </summary>
        protected virtual NancyModule GetModule(Type moduleType, NancyContext context) => (NancyModule)Activator.CreateInstance(moduleType);

        protected virtual IEnumerable<IStatusCodeHandler> GetStatusCodeHandlers() =>
            TypeCatalog.Implementations<IStatusCodeHandler>().Select(type =>
            {
                var constructor = type.GetConstructors().OrderBy(c => c.GetParameters().Length).First();
                var arguments = constructor.GetParameters().Select(p => p.ParameterType == typeof(IViewRenderer) ? ViewRenderer : null).ToArray();
                return (IStatusCodeHandler)constructor.Invoke(arguments);
            });

        protected virtual void ApplicationStartup(IPipelines pipelines)
        {
        }

        protected virtual void RequestStartup(IPipelines pipelines, NancyContext context)
        {
        }

        public void Initialise()
        {
            ViewRenderer = new DefaultViewRenderer(RootPath);
            var pipelines = new Pipelines();
            ApplicationStartup(pipelines);
            engine = new NancyEngine(pipelines, Modules.Select(m => m.ModuleType).ToList(), GetModule, GetStatusCodeHandlers().ToList(),
                RequestStartup, ViewRenderer, RootPath);
        }

        public INancyEngine GetEngine() => engine ?? throw new InvalidOperationException("Initialise the bootstrapper first.");
    }
}

namespace Nancy.Bootstrapper
{
    public interface IPipelines
    {
        BeforePipeline BeforeRequest { get; }

        AfterPipeline AfterRequest { get; }

        ErrorPipeline OnError { get; }
    }

    public class Pipelines : IPipelines
    {
        public Pipelines()
        {
            BeforeRequest = new BeforePipeline();
            AfterRequest = new AfterPipeline();
            OnError = new ErrorPipeline();
        }

        /// <summary>A request's own pipelines start as a copy of the application's.</summary>
        public Pipelines(IPipelines pipelines)
        {
            BeforeRequest = pipelines.BeforeRequest.Copy();
            AfterRequest = pipelines.AfterRequest.Copy();
            OnError = pipelines.OnError.Copy();
        }

        public BeforePipeline BeforeRequest { get; }

        public AfterPipeline AfterRequest { get; }

        public ErrorPipeline OnError { get; }
    }

    public sealed class ModuleRegistration
    {
        public ModuleRegistration(Type moduleType) => ModuleType = moduleType;

        public Type ModuleType { get; }
    }

    public interface INancyBootstrapper
    {
        void Initialise();

        INancyEngine GetEngine();
    }

    public interface INancyEngine
    {
        /// <summary>Runs the request through the pipelines and its route; preRequest sees the context first.</summary>
        NancyContext HandleRequest(Request request, Action<NancyContext> preRequest);
    }
}

namespace Nancy.ErrorHandling
{
    public interface IStatusCodeHandler
    {
        bool HandlesStatusCode(HttpStatusCode statusCode, NancyContext context);

        void Handle(HttpStatusCode statusCode, NancyContext context);
    }
}
