/*
 * Runs VisioDocument.SaveAs and ReopenDocumentIfExported over five saves of one drawing against
 * FakeDocument and FakePage, which both append to one shared calls list, so one ordered sequence
 * shows page exports, fixed-format exports, Saved assignments, Close and SaveAs. The png and svg
 * items come from the Visio add-in's own SupportedFileTypesForSave. The PDF and vsdx items are
 * built by hand. The process helper from AddInTestHost records each start into a second list,
 * which shows which outputs get opened.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Visio;
using Xunit;
using ZentaNor.Tests.Import;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.VisioAddIn;

namespace ZentaNor.Tests.OfficeAddIns
{
    // Job B8: the Visio add-in saves a drawing through VisioDocument: an image format that it offers (raster or vector) is exported
    // from the active page and opened, a fixed format (PDF) is exported and opened once the drawing is closed, any other format is saved.
    [Collection(RunAlone.Name)]
    public class VisioDocumentTests
    {
        [Fact]
        public void An_image_is_exported_from_the_active_page_a_PDF_after_closing_and_a_drawing_is_saved()
        {
            // Called first, before any add-in object is built, as in every test class of these
            // files.
            AddInTestHost.Start();
            // One list for document and page calls, so the relative order of exports, Close and
            // SaveAs can be asserted.
            var calls = new List<string>();
            // Receives one entry per process the document asks the helper to start; the assertion
            // expects entries of the form StartProcess(path).
            var started = new List<string>();
            var drawing = new FakeDocument(calls);
            var document = new VisioDocument(drawing, AddInTestHost.Fake<IExceptionLogger>(new List<string>()),
                AddInTestHost.Fake<IMarshalWrapper>(new List<string>()), AddInTestHost.Fake<IProcessesHelper>(started), false);

            // The image formats as the add-in offers them in the save dialog.
            var formats = ((ThisAddIn)System.Activator.CreateInstance(typeof(ThisAddIn), null, new WordSaveTests.HostServices(null))).SupportedFileTypesForSave;
            // Single throws unless the offered formats hold exactly one item with this extension,
            // so the test also fails if the add-in stops offering png or svg, or offers either
            // twice.
            document.SaveAs("/docs/Plan.png", formats.Single(format => format.Extension == "png"), null);
            document.SaveAs("/docs/Plan.svg", formats.Single(format => format.Extension == "svg"), null);
            // IsExport set with SaveAsType 1 makes this the fixed-format item; the expected calls
            // show it leads to ExportAsFixedFormat with visFixedFormatPDF.
            var pdf = new DocumentTypeFilterItem { Extension = "pdf", IsExport = true, SaveAsType = 1 };
            document.SaveAs("/docs/Plan.pdf", pdf, null);
            // Saved=True and Close() are expected right after the PDF export and before the vsdx
            // save, so they fall within the PDF's SaveAs or this reopen step.
            document.ReopenDocumentIfExported("/docs/Plan.pdf", pdf);
            // This item has neither IsExport nor a SaveAsType, and is expected to reach the
            // drawing's own SaveAs and to start no process.
            document.SaveAs("/docs/Plan.vsdx", new DocumentTypeFilterItem { Extension = "vsdx" }, null);

            // Assert.Equal on sequences compares element by element, so both the set and the order
            // of the six calls are checked.
            Assert.Equal(new[]
            {
                "Page.Export(/docs/Plan.png)", "Page.Export(/docs/Plan.svg)", "ExportAsFixedFormat(visFixedFormatPDF, /docs/Plan.pdf)", "Saved=True", "Close()",
                "SaveAs(/docs/Plan.vsdx)"
            }, calls);
            // Three starts in save order: png and svg after their page exports, PDF after the
            // close; the vsdx save starts nothing.
            Assert.Equal(new[] { "StartProcess(/docs/Plan.png)", "StartProcess(/docs/Plan.svg)", "StartProcess(/docs/Plan.pdf)" }, started);
        }

        /// <summary>
        /// Records only the members the save path is expected to touch; ID, FullName, Path and
        /// ReadOnly give fixed answers for a drawing at /docs/Plan.vsdx.
        /// </summary>
        public class FakeDocument : Document
        {
            private readonly List<string> calls;

            public FakeDocument(List<string> calls)
            {
                this.calls = calls;
                Application = new FakeApplication(calls);
            }

            public int ID => 1;
            public string FullName => "/docs/Plan.vsdx";
            public string Path => "/docs";
            public short ReadOnly => 0;

            /// <summary>
            /// The getter always reports unsaved, while each assignment is recorded, so the test
            /// sees every write to Saved, such as "Saved=True".
            /// </summary>
            public bool Saved
            {
                get => false;
                set => calls.Add("Saved=" + value);
            }

            public Application Application { get; }
            public void Save() => calls.Add("Save()");

            /// <summary>
            /// Records the target name and returns 0.
            /// </summary>
            public short SaveAs(string FileName)
            {
                calls.Add($"SaveAs({FileName})");
                return 0;
            }

            public void Close() => calls.Add("Close()");

            /// <summary>
            /// Only the format and output name are recorded, so intent, range and the flag
            /// arguments are not checked by the assertion.
            /// </summary>
            public void ExportAsFixedFormat(VisFixedFormatTypes FixedFormat, string OutputFileName, VisDocExIntent Intent, VisPrintOutRange PrintRange,
                int FromPage, int ToPage, bool ColorAsBitmap, bool IncludeBackground, bool IncludeDocumentProperties, bool IncludeStructureTags,
                bool UseISO19005_1, object FixedFormatExtClass) => calls.Add($"ExportAsFixedFormat({FixedFormat}, {OutputFileName})");
        }

        /// <summary>
        /// The ActivePage is made once in the constructor and shares the calls list, so Page.Export
        /// entries interleave with the document's own entries; every other member returns null or
        /// does nothing.
        /// </summary>
        public class FakeApplication : Application
        {
            public FakeApplication(List<string> calls) => ActivePage = new FakePage(calls);

            public string Version => "16.0";
            public Document ActiveDocument => null;
            public bool Visible { get; set; }
            public string ActivePrinter { get; set; }
            public Documents Documents => null;
            public Window Window => null;
            public Window ActiveWindow => null;
            public Windows Windows => null;
            public Page ActivePage { get; }
            public ApplicationSettings Settings => null;
            public CommandBars CommandBars => null;
            public void Quit() { }
        }

        /// <summary>
        /// Export records the file name it is given; PageSheet and Shapes are null, so the save
        /// path is expected to export the page without reading its shapes.
        /// </summary>
        public class FakePage : Page
        {
            private readonly List<string> calls;

            public FakePage(List<string> calls) => this.calls = calls;

            public Shape PageSheet => null;
            public Shapes Shapes => null;
            public void Export(string FileName) => calls.Add($"Page.Export({FileName})");
        }
    }
}
