// Stand-in for Nancy: views. IViewRenderer finds a view file under the root path's Views folder and hands it to the
// view engine (found in the application's assemblies) that renders its extension, e.g. Nancy.ViewEngines.Razor for .cshtml.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Nancy.Security;

namespace Nancy.ViewEngines
{
    public interface IViewRenderer
    {
        Response RenderView(NancyContext context, string viewName, object model = null);
    }

    public interface IViewEngine
    {
        IEnumerable<string> Extensions { get; }

        Response RenderView(string viewPath, object model, IRenderContext renderContext);
    }

    public interface IRenderContext
    {
        NancyContext Context { get; }

        /// <summary>Full path of the view file, or null.</summary>
        string LocateView(string viewName);

        /// <summary>The anti-forgery field's name and the request's token.</summary>
        KeyValuePair<string, string> GetCsrfToken();
    }

    public class ViewNotFoundException : Exception
    {
        public ViewNotFoundException(string viewName, IEnumerable<string> locations)
            : base($"View '{viewName}' was not found; looked in: {string.Join(", ", locations)}")
        {
        }
    }

    internal sealed class DefaultViewRenderer : IViewRenderer
    {
        private readonly string rootPath;
        /// <summary>
        /// Engines are made with their parameterless constructors. Nancy instead gets them from its
        /// bootstrapper's container, which can inject dependencies.
        /// </summary>
        private readonly Lazy<IViewEngine[]> engines = new Lazy<IViewEngine[]>(() =>
            TypeCatalog.Implementations<IViewEngine>().Select(type => (IViewEngine)Activator.CreateInstance(type)).ToArray());

        public DefaultViewRenderer(string rootPath) => this.rootPath = rootPath;

        public Response RenderView(NancyContext context, string viewName, object model = null)
        {
            var renderContext = new RenderContext(context, rootPath);
            var path = renderContext.LocateView(viewName) ?? throw new ViewNotFoundException(viewName, renderContext.Locations(viewName));
            var extension = Path.GetExtension(path).TrimStart('.');
            var engine = engines.Value.FirstOrDefault(e => e.Extensions.Contains(extension, StringComparer.OrdinalIgnoreCase))
                ?? throw new InvalidOperationException($"No view engine renders '.{extension}' views.");
            return engine.RenderView(path, model, renderContext);
        }

        private sealed class RenderContext : IRenderContext
        {
            private readonly string rootPath;

            public RenderContext(NancyContext context, string rootPath)
            {
                Context = context;
                this.rootPath = rootPath;
            }

            public NancyContext Context { get; }

            // As Nancy: Views/<module name without "Module">/<view>, Views/<view>, then <view> from the root.
            public IEnumerable<string> Locations(string viewName)
            {
                var relative = viewName.TrimStart('~', '/').Replace('/', Path.DirectorySeparatorChar);
                // Only the module's class name picks a folder here. Nancy's default conventions
                // also search under the module path and under culture-specific names.
                var module = Context.Module?.GetType().Name;
                if (module != null && module.EndsWith("Module", StringComparison.Ordinal))
                    yield return Path.Combine(rootPath, "Views", module.Substring(0, module.Length - "Module".Length), relative);
                yield return Path.Combine(rootPath, "Views", relative);
                yield return Path.Combine(rootPath, relative);
            }

            public string LocateView(string viewName) => Locations(viewName).FirstOrDefault(File.Exists);

            public KeyValuePair<string, string> GetCsrfToken() => new KeyValuePair<string, string>(Csrf.Key, Csrf.Token(Context));
        }
    }
}
