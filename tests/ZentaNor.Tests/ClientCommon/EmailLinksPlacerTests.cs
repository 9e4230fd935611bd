using Microsoft.Office.Interop.Outlook;
using Xunit;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Helpers;

namespace ZentaNor.Tests.ClientCommon
{
    // Job B3: the e-mail links placer puts the links of documents into the e-mail being written: first in the body of an
    // HTML e-mail, typed at the cursor of Word's editor otherwise; the COM objects it took are released.
    public class EmailLinksPlacerTests
    {
        private const string Link = "<a href=\"https://zentanor.test/neWeb2/goid.aspx?id=4811-1\">Memo</a>";

        // Word's editor of the inspector, as far as the placer walks it: Windows(1).Selection.
        public class Selection
        {
            public string Typed { get; private set; }

            public void TypeText(string text) => Typed = text;

            /// <summary>
            /// Moving the cursor does nothing here; only the typed text is checked.
            /// </summary>
            public void Move(int unit, int count)
            {
            }
        }

        public class Window
        {
            public Selection Selection { get; } = new Selection();
        }

        public class Editor
        {
            public Window Window { get; } = new Window();

            public Window Windows(int index) => Window;
        }

        /// <summary>
        /// The body lives in the captured local, so a set HTMLBody is what the next get returns;
        /// each Mail call has its own.
        /// </summary>
        private static Fake<MailItem> Mail(OlBodyFormat format, string body) =>
            new Fake<MailItem>(call =>
            {
                switch (call.Method.Name)
                {
                    case "get_BodyFormat": return format;
                    case "get_HTMLBody": return body;
                    case "set_HTMLBody": body = (string)call.Arguments[0]; return null;
                    default: return null;
                }
            });

        [Fact]
        public void TheLinkGoesFirstIntoTheBodyOfAnHtmlEmailAndIsTypedIntoAPlainOne()
        {
            var marshal = new Fake<IMarshalWrapper>();
            var placer = new EmailLinksPlacer(new Fake<IExceptionLogger>().Object, marshal.Object, null);

            var html = Mail(OlBodyFormat.olFormatHTML, "<html><body><div class=WordSection1><p>Hello</p></div></body></html>");
            placer.InsertLinkToBeginningOfEmail(html.Object, new Editor(), Link);

            // The link goes right after the opening WordSection1 div, ahead of the first
            // paragraph.
            Assert.Equal("<html><body><div class=WordSection1>" + Link + "<p>Hello</p></div></body></html>", html.Object.HTMLBody);

            var plainEditor = new Editor();
            // A body format that is not HTML, with a null body, takes the path that types at the
            // editor's cursor.
            placer.InsertLinkToBeginningOfEmail(Mail(OlBodyFormat.olFormatUnspecified, null).Object, plainEditor, Link);

            Assert.Equal(Link, plainEditor.Window.Selection.Typed);
            // Each of the two insertions releases its COM objects once, on either path.
            Assert.Equal(new[] { "ReleaseComObjects", "ReleaseComObjects" }, marshal.Calls);
        }
    }
}
