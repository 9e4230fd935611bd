// Stand-in for Nancy.ViewEngines.Razor: the view engine for .cshtml. System.Web.Razor (the served Microsoft.AspNet.Razor)
// turns the view into C#, which CodeDom compiles once per file version; the view runs and its layout, if it sets one,
// is rendered around it. "@model T" makes the view a NancyRazorViewBase<T>.
using System;
using System.CodeDom.Compiler;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Web.Razor;
using System.Web.Razor.Generator;
using System.Web.Razor.Parser;
using Microsoft.CSharp;

namespace Nancy.ViewEngines.Razor
{
    /// <summary>
    /// Renders a view file to HTML. Each path is parsed by the Razor template engine through a host
    /// whose parser accepts a model directive, then compiled in memory against the loaded
    /// assemblies on disk, and the result is cached by path until the file's last write time
    /// changes. A full render wraps the output in each layout the view names, one after another,
    /// while a partial render skips layouts.
    /// </summary>
    public class RazorViewEngine : IViewEngine
    {
        private readonly ConcurrentDictionary<string, (DateTime Written, Type ViewType)> compiled = new ConcurrentDictionary<string, (DateTime, Type)>(StringComparer.Ordinal);

        /// <summary>
        /// Only cshtml is listed here, while Nancy's Razor engine also renders vbhtml views.
        /// </summary>
        public IEnumerable<string> Extensions => new[] { "cshtml" };

        /// <summary>
        /// Takes a plain path here, whereas Nancy's IViewEngine.RenderView takes a
        /// ViewLocationResult.
        /// </summary>
        public Response RenderView(string viewPath, object model, IRenderContext renderContext)
        {
            var html = Encoding.UTF8.GetBytes(Render(viewPath, model, renderContext, true));
            return new Response
            {
                ContentType = "text/html; charset=utf-8",
                Contents = stream => stream.Write(html, 0, html.Length),
            };
        }

        internal string RenderPartial(string viewName, object model, IRenderContext renderContext) =>
            Render(renderContext.LocateView(viewName) ?? throw new ViewNotFoundException(viewName, new[] { "Views" }), model, renderContext, false);

        private string Render(string viewPath, object model, IRenderContext renderContext, bool withLayout)
        {
            var view = Create(viewPath, model, renderContext);
            var html = view.Run();
            while (withLayout && !string.IsNullOrEmpty(view.Layout))
            {
                var layoutPath = renderContext.LocateView(view.Layout)
                    ?? new[] { Path.Combine(Path.GetDirectoryName(viewPath), view.Layout) }.FirstOrDefault(File.Exists)
                    ?? throw new ViewNotFoundException(view.Layout, new[] { "Views", Path.GetDirectoryName(viewPath) });
                var layout = Create(layoutPath, model, renderContext);
                layout.Body = html;
                layout.Child = view;
                html = layout.Run();
                view = layout;
                viewPath = layoutPath;
            }

            return html;
        }

        private NancyRazorViewBase Create(string path, object model, IRenderContext renderContext)
        {
            var written = File.GetLastWriteTimeUtc(path);
            var entry = compiled.AddOrUpdate(path,
                key => (written, Compile(key)),
                (key, existing) => existing.Written == written ? existing : (written, Compile(key)));
            var view = (NancyRazorViewBase)Activator.CreateInstance(entry.ViewType);
            view.Initialize(this, model, renderContext);
            return view;
        }

        private static Type Compile(string path)
        {
            var host = new NancyRazorEngineHost();
            GeneratorResults generated;
            using (var reader = new StreamReader(path))
                generated = new RazorTemplateEngine(host).GenerateCode(reader, "View", "RazorOutput", path);
            if (!generated.Success)
                throw new InvalidOperationException($"Razor could not parse {path}: " +
                    string.Join("; ", generated.ParserErrors.Select(error => $"({error.Location.LineIndex + 1},{error.Location.CharacterIndex + 1}) {error.Message}")));

            var parameters = new CompilerParameters { GenerateInMemory = true };
            parameters.ReferencedAssemblies.AddRange(References());
            CompilerResults results;
            using (var provider = new CSharpCodeProvider())
                results = provider.CompileAssemblyFromDom(parameters, generated.GeneratedCode);
            if (results.Errors.HasErrors)
                throw new InvalidOperationException($"The view {path} does not compile: " +
                    string.Join("; ", results.Errors.Cast<CompilerError>().Where(error => !error.IsWarning).Select(error => $"({error.Line},{error.Column}) {error.ErrorText}")));

            return results.CompiledAssembly.GetType("RazorOutput.View", true);
        }

        // The view may use any type the application has loaded.
        private static string[] References() =>
            AppDomain.CurrentDomain.GetAssemblies()
                .Concat(new[] { typeof(Microsoft.CSharp.RuntimeBinder.Binder).Assembly })
                .Where(assembly => !assembly.IsDynamic && !string.IsNullOrEmpty(assembly.Location) && assembly.GetName().Name != "mscorlib")
                .GroupBy(assembly => assembly.GetName().Name, StringComparer.OrdinalIgnoreCase)
                .Select(group => group.First().Location)
                .ToArray();
    }

    internal sealed class NancyRazorEngineHost : RazorEngineHost
    {
        public NancyRazorEngineHost()
            : base(new CSharpRazorCodeLanguage())
        {
            DefaultBaseClass = typeof(NancyRazorViewBase).FullName + "<dynamic>";
            DefaultNamespace = "RazorOutput";
            DefaultClassName = "View";
            GeneratedClassContext = new GeneratedClassContext("Execute", "Write", "WriteLiteral", "WriteTo", "WriteLiteralTo",
                typeof(HelperResult).FullName, "DefineSection") { ResolveUrlMethodName = "ResolveUrl" };
            foreach (var import in new[] { "System", "System.Collections.Generic", "System.Linq", "Nancy", "Nancy.ViewEngines.Razor" })
                NamespaceImports.Add(import);
        }

        public override ParserBase DecorateCodeParser(ParserBase incomingCodeParser) =>
            incomingCodeParser is CSharpCodeParser ? new ModelCodeParser() : base.DecorateCodeParser(incomingCodeParser);

        /// <summary>C# parser that knows "@model T".</summary>
        private sealed class ModelCodeParser : CSharpCodeParser
        {
            public ModelCodeParser() => MapDirectives(ModelDirective, "model");

            private void ModelDirective()
            {
                AssertDirective("model");
                AcceptAndMoveNext();
                BaseTypeDirective("The 'model' keyword must be followed by a type name on the same line.",
                    model => new SetModelTypeCodeGenerator(model));
            }
        }

        private sealed class SetModelTypeCodeGenerator : SetBaseTypeCodeGenerator
        {
            public SetModelTypeCodeGenerator(string modelType)
                : base(modelType)
            {
            }

            protected override string ResolveType(CodeGeneratorContext context, string baseType) =>
                string.Format(CultureInfo.InvariantCulture, "{0}<{1}>", typeof(NancyRazorViewBase).FullName, baseType);
        }
    }
}
