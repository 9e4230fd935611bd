// Stand-in for Nancy.ViewEngines.Razor: the base class of a compiled view. The code that System.Web.Razor generates from a
// .cshtml file calls Write, WriteLiteral, WriteAttribute and DefineSection; a layout calls RenderBody and RenderSection.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;

namespace Nancy.ViewEngines.Razor
{
    public class AttributeValue
    {
        public AttributeValue(Tuple<string, int> prefix, Tuple<object, int> value, bool literal)
        {
            Prefix = prefix;
            Value = value;
            Literal = literal;
        }

        public Tuple<string, int> Prefix { get; }

        public Tuple<object, int> Value { get; }

        public bool Literal { get; }

        public static implicit operator AttributeValue(Tuple<Tuple<string, int>, Tuple<object, int>, bool> value) =>
            new AttributeValue(value.Item1, value.Item2, value.Item3);

        public static implicit operator AttributeValue(Tuple<Tuple<string, int>, Tuple<string, int>, bool> value) =>
            new AttributeValue(value.Item1, Tuple.Create<object, int>(value.Item2.Item1, value.Item2.Item2), value.Item3);
    }

    public abstract class NancyRazorViewBase
    {
        private readonly Dictionary<string, Action> sections = new Dictionary<string, Action>(StringComparer.OrdinalIgnoreCase);
        private TextWriter writer;

        public string Layout { get; set; }

        public dynamic ViewBag { get; internal set; }

        public IRenderContext RenderContext { get; internal set; }

        /// <summary>For a layout: the page rendered inside it and the page whose sections it shows.</summary>
        internal string Body { get; set; }

        internal NancyRazorViewBase Child { get; set; }

        public abstract void Execute();

        internal abstract void Initialize(RazorViewEngine engine, object model, IRenderContext renderContext);

        internal string Run()
        {
            writer = new StringWriter();
            Execute();
            return writer.ToString();
        }

        public void Write(object value) => WriteTo(writer, value);

        public void WriteLiteral(object value) => writer.Write(value);

        public static void WriteTo(TextWriter writer, object value)
        {
            if (value is IHtmlString html)
                writer.Write(html.ToHtmlString());
            else if (value != null)
                writer.Write(WebUtility.HtmlEncode(Convert.ToString(value, CultureInfo.CurrentCulture)));
        }

        public static void WriteLiteralTo(TextWriter writer, object value) => writer.Write(value);

        public void WriteAttribute(string name, Tuple<string, int> prefix, Tuple<string, int> suffix, params AttributeValue[] values) =>
            WriteAttributeTo(writer, name, prefix, suffix, values);

        // As Razor's own pages: a null or false value leaves the value out, true writes the attribute's name,
        // and an attribute left with no value is not written at all.
        public static void WriteAttributeTo(TextWriter writer, string name, Tuple<string, int> prefix, Tuple<string, int> suffix, params AttributeValue[] values)
        {
            if (values.Length == 0)
            {
                writer.Write(prefix.Item1);
                writer.Write(suffix.Item1);
                return;
            }

            var first = true;
            foreach (var attribute in values)
            {
                var value = attribute.Value.Item1;
                if (value == null)
                    continue;
                if (value is bool flag)
                {
                    if (!flag)
                        continue;
                    value = name;
                }

                writer.Write(first ? prefix.Item1 : attribute.Prefix.Item1);
                first = false;
                if (attribute.Literal)
                    WriteLiteralTo(writer, value);
                else
                    WriteTo(writer, value);
            }

            if (!first)
                writer.Write(suffix.Item1);
        }

        public string ResolveUrl(string url) =>
            url != null && url.StartsWith("~/", StringComparison.Ordinal) ? RenderContext.Context.Request.Url.BasePath + url.Substring(1) : url;

        public void DefineSection(string name, Action action) => sections[name] = action;

        public bool IsSectionDefined(string name) => Child != null && Child.sections.ContainsKey(name);

        public IHtmlString RenderBody() => new NonEncodedHtmlString(Body);

        public IHtmlString RenderSection(string name, bool required = true)
        {
            if (Child == null || !Child.sections.TryGetValue(name, out var section))
            {
                if (required)
                    throw new InvalidOperationException($"Section '{name}' is required by the layout but the page does not define it.");
                return NonEncodedHtmlString.Empty;
            }

            var previous = Child.writer;
            Child.writer = new StringWriter();
            try
            {
                section();
                return new NonEncodedHtmlString(Child.writer.ToString());
            }
            finally
            {
                Child.writer = previous;
            }
        }
    }

    public abstract class NancyRazorViewBase<TModel> : NancyRazorViewBase
    {
        public TModel Model { get; private set; }

        public HtmlHelpers<TModel> Html { get; private set; }

        internal override void Initialize(RazorViewEngine engine, object model, IRenderContext renderContext)
        {
            Model = model == null ? default(TModel) : (TModel)model;
            RenderContext = renderContext;
            ViewBag = renderContext.Context.ViewBag;
            Html = new HtmlHelpers<TModel>(engine, renderContext, Model);
        }
    }
}
