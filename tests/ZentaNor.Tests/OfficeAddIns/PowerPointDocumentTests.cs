using System.Collections;
using System.Collections.Generic;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using Xunit;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.PowerPointAddIn;

namespace ZentaNor.Tests.OfficeAddIns
{
    // Job B9: the PowerPoint add-in saves a presentation through PowerPointDocument: in its own format when none is chosen, in
    // the chosen format, or as an export (PDF, printed intent) that is opened once the presentation is closed.
    public class PowerPointDocumentTests
    {
        [Fact]
        public void A_presentation_is_saved_in_the_chosen_format_and_an_export_is_opened_after_closing()
        {
            AddInTestHost.Start();
            var calls = new List<string>();
            var started = new List<string>();
            var document = new PowerPointDocument(new FakePresentation(calls), AddInTestHost.Fake<IExceptionLogger>(new List<string>()),
                AddInTestHost.Fake<IProcessesHelper>(started), false);

            document.SaveAs("/docs/Deck.pptx", null, null);
            document.SaveAs("/docs/Deck.odp", new DocumentTypeFilterItem { Extension = "odp", SaveAsType = 35 }, null);
            var pdf = new DocumentTypeFilterItem { Extension = "pdf", IsExport = true, SaveAsType = 2 };
            document.SaveAs("/docs/Deck.pdf", pdf, null);
            document.ReopenDocumentIfExported("/docs/Deck.pdf", pdf);

            Assert.Equal(new[]
            {
                "SaveAs(/docs/Deck.pptx, ppSaveAsDefault)", "SaveAs(/docs/Deck.odp, 35)",
                "ExportAsFixedFormat(/docs/Deck.pdf, ppFixedFormatTypePDF, 2)", "Saved=msoTrue", "Close()"
            }, calls);
            Assert.Equal(new[] { "StartProcess(/docs/Deck.pdf)" }, started);
        }

        public class FakePresentation : Presentation
        {
            private readonly List<string> calls;

            public FakePresentation(List<string> calls) => this.calls = calls;

            public Application Application => null;
            public string FullName => "/docs/Deck.pptx";
            public string Path => "/docs";
            public MsoTriState ReadOnly => MsoTriState.msoFalse;

            public MsoTriState Saved
            {
                get => MsoTriState.msoFalse;
                set => calls.Add("Saved=" + value);
            }

            public DocumentWindows Windows => null;
            public void Save() => calls.Add("Save()");

            public void SaveAs(string FileName, PpSaveAsFileType FileFormat, MsoTriState EmbedTrueTypeFonts)
                => calls.Add($"SaveAs({FileName}, {FileFormat})");

            public void SaveCopyAs(string FileName, PpSaveAsFileType FileFormat, MsoTriState EmbedTrueTypeFonts)
                => calls.Add($"SaveCopyAs({FileName})");

            public void Close() => calls.Add("Close()");

            public void ExportAsFixedFormat(string Path, PpFixedFormatType FixedFormatType, PpFixedFormatIntent Intent, MsoTriState FrameSlides,
                PpPrintHandoutOrder HandoutOrder, PpPrintOutputType OutputType, MsoTriState PrintHiddenSlides, PrintRange PrintRange,
                PpPrintRangeType RangeType, string SlideShowName, bool IncludeDocProperties, bool KeepIRMSettings, bool DocStructureTags,
                bool BitmapMissingFonts, bool UseISO19005_1, object ExternalExporter)
                => calls.Add($"ExportAsFixedFormat({Path}, {FixedFormatType}, {(int)Intent})");
        }
    }
}
