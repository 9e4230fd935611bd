// Stand-in for Nancy.ViewEngines.Razor: HTML strings and the Html helper of a view (the dashboard adds its own
// extension methods to HtmlHelpers<T>).
using System;
using System.IO;
using System.Net;

namespace Nancy.ViewEngines.Razor
{
    public interface IHtmlString
    {
        string ToHtmlString();
    }

    public class NonEncodedHtmlString : IHtmlString
    {
        public static readonly NonEncodedHtmlString Empty = new NonEncodedHtmlString(string.Empty);

        private readonly string value;

        public NonEncodedHtmlString(string value) => this.value = value;

        public string ToHtmlString() => value;

        public override string ToString() => value;
    }

    public class EncodedHtmlString : IHtmlString
    {
        private readonly string value;

        public EncodedHtmlString(string value) => this.value = value;

        public string ToHtmlString() => WebUtility.HtmlEncode(value);

        public override string ToString() => ToHtmlString();
    }

    /// <summary>What a Razor template (@&lt;text&gt;...&lt;/text&gt;) or @helper writes.</summary>
    public class HelperResult : IHtmlString
    {
        private readonly Action<TextWriter> action;

        public HelperResult(Action<TextWriter> action) => this.action = action;

        public string ToHtmlString()
        {
            var writer = new StringWriter();
            action(writer);
            return writer.ToString();
        }

        public void WriteTo(TextWriter writer) => action(writer);

        public override string ToString() => ToHtmlString();
    }

    public class HtmlHelpers<TModel>
    {
        private readonly RazorViewEngine engine;

        public HtmlHelpers(RazorViewEngine engine, IRenderContext renderContext, TModel model)
        {
            this.engine = engine;
            RenderContext = renderContext;
            Model = model;
        }

        public TModel Model { get; }

        public IRenderContext RenderContext { get; }

        public IHtmlString Raw(string text) => new NonEncodedHtmlString(text);

        /// <summary>Renders another view (without layout) in place, with this view's model unless given one.</summary>
        public IHtmlString Partial(string viewName, object model = null) =>
            new NonEncodedHtmlString(engine.RenderPartial(viewName, model ?? Model, RenderContext));

        /// <summary>The hidden field that ValidateCsrfToken expects in a posted form.</summary>
        public IHtmlString AntiForgeryToken()
        {
            var token = RenderContext.GetCsrfToken();
            return new NonEncodedHtmlString($"<input type=\"hidden\" name=\"{token.Key}\" value=\"{WebUtility.HtmlEncode(token.Value)}\" />");
        }
    }
}
