/*
 * Tests ExcelDocument against hand-written Excel interop fakes and against host services from
 * AddInTestHost.Fake, which record their calls and return default values. The workbook and its
 * application write into one shared calls list, so the order of DisplayAlerts changes, saves and
 * exports can be checked as one sequence. The process helper writes into started, and the window
 * caption shows the titles ExcelDocument sets. xUnit builds a new instance for each test, so every
 * test starts with empty lists and a fresh workbook. The fakes are public so ExcelShareTests can
 * reuse them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using Xunit;
using ZentaNor.Tests.Import;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.ExcelAddIn;

namespace ZentaNor.Tests.OfficeAddIns
{
    // Job B7: the Excel add-in saves a workbook through ExcelDocument: to another file format, to an export (PDF) that is
    // then opened, and it writes the ZentaNor title (name, document id, version) into the workbook's window.
    [Collection(RunAlone.Name)]
    public class ExcelDocumentTests
    {
        /// <summary>
        /// Shared by FakeWorkbook and its FakeApplication, so alert toggles and saves land in one
        /// ordered log.
        /// </summary>
        private readonly List<string> calls = new List<string>();
        /// <summary>
        /// Gets the recording process helper's calls, such as the StartProcess that opens an
        /// export.
        /// </summary>
        private readonly List<string> started = new List<string>();
        private readonly FakeWorkbook workbook;
        private readonly ExcelDocument document;

        public ExcelDocumentTests()
        {
            AddInTestHost.Start();
            workbook = new FakeWorkbook(calls);
            var settings = AddInTestHost.Fake<IFileNameFormatingSettings>(new List<string>());
            settings.DocIDLocation = DocIDLocation.AfterDescription;
            document = new ExcelDocument(workbook, AddInTestHost.Fake<IExceptionLogger>(new List<string>()),
                AddInTestHost.Fake<IProcessesHelper>(started), AddInTestHost.Fake<IMarshalWrapper>(new List<string>()),
                false, new FileNameFormatTemplateHelper(settings));
        }

        [Fact]
        public void Saving_as_another_format_saves_it_and_an_export_is_opened_with_the_alerts_back_on()
        {
            // The filter's SaveAsType (50) reaches SaveAs unchanged, as the expected log
            // "SaveAs(/docs/Budget.xlsb, 50)" shows.
            document.SaveAs("/docs/Budget.xlsb", new DocumentTypeFilterItem { Extension = "xlsb", SaveAsType = 50 }, null);
            // IsExport sends the save through ExportAsFixedFormat with xlTypePDF instead of
            // SaveAs, and the exported file is then started.
            document.SaveAs("/docs/Budget.pdf", new DocumentTypeFilterItem { Extension = "pdf", IsExport = true }, null);

            // Each save is bracketed by DisplayAlerts=False before it and DisplayAlerts=True after
            // it, so alerts are back on once both are done.
            Assert.Equal(new[]
            {
                "DisplayAlerts=False", "SaveAs(/docs/Budget.xlsb, 50)", "DisplayAlerts=True",
                "DisplayAlerts=False", "ExportAsFixedFormat(xlTypePDF, /docs/Budget.pdf)", "DisplayAlerts=True"
            }, calls);
            // Only the export is opened; the xlsb save starts no process.
            Assert.Equal(new[] { "StartProcess(/docs/Budget.pdf)" }, started);
            Assert.Equal(false, workbook.Window.Caption);
        }

        [Fact]
        public void The_title_names_id_and_version_marks_read_only_and_is_cut_to_200_characters()
        {
            // Backs the fake's ReadOnly, which makes the title end in " [Read-Only]".
            workbook.IsReadOnly = true;

            document.SetTitle("Budget.xlsx", "1234-5678-9012", "3");
            // The title is the id, " v." and the version, then the name, then the read-only mark.
            Assert.Equal("1234-5678-9012 v.3 Budget.xlsx [Read-Only]", workbook.Window.Caption);

            // A 305-character name forces the title past the 200-character limit.
            document.SetTitle(new string('a', 300) + ".xlsx", "1234-5678-9012", "3");
            string title = workbook.Window.Caption;
            // Of the 200 characters, the prefix "1234-5678-9012 v.3 " takes 19 and the ending "...
            // [Read-Only]" takes 15, which leaves 166 for the cut name; the ".xlsx" extension is
            // lost in the cut.
            Assert.Equal(200, title.Length);
            Assert.StartsWith("1234-5678-9012 v.3 aaa", title);
            Assert.EndsWith("a... [Read-Only]", title);
        }

        public class FakeWorkbook : Workbook
        {
            private readonly List<string> calls;

            public FakeWorkbook(List<string> calls)
            {
                this.calls = calls;
                // The application gets the same calls list, so its DisplayAlerts changes
                // interleave with the workbook's saves.
                Application = new FakeApplication(calls);
            }

            public bool IsReadOnly { get; set; }

            /// <summary>
            /// One FakeWindow for the workbook's lifetime, so a caption written through Windows can
            /// be read back here.
            /// </summary>
            public FakeWindow Window { get; } = new FakeWindow();

            public Application Application { get; }
            public string Name => "Budget.xlsx";
            public string FullName => "/docs/Budget.xlsx";
            public string Path => "/docs";
            public bool ReadOnly => IsReadOnly;
            public bool Saved { get; set; }
            /// <summary>
            /// A new FakeWindows on each read, but every one wraps the same window.
            /// </summary>
            public Windows Windows => new FakeWindows(Window);
            public dynamic ActiveSheet => null;
            public void Activate() { }
            public void Save() => calls.Add("Save()");
            public void SaveCopyAs(object Filename) => calls.Add($"SaveCopyAs({Filename})");

            public void SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword, object ReadOnlyRecommended,
                object CreateBackup, XlSaveAsAccessMode AccessMode, object ConflictResolution, object AddToMru, object TextCodepage,
                object TextVisualLayout, object Local) => calls.Add($"SaveAs({Filename}, {FileFormat})");

            public void Close(object SaveChanges, object Filename, object RouteWorkbook) => calls.Add("Close()");

            public void ExportAsFixedFormat(XlFixedFormatType Type, object Filename, object Quality, object IncludeDocProperties,
                object IgnorePrintAreas, object From, object To, object OpenAfterPublish, object FixedFormatExtClassPtr)
                => calls.Add($"ExportAsFixedFormat({Type}, {Filename})");
        }

        public class FakeApplication : Application
        {
            private readonly List<string> calls;
            /// <summary>
            /// Starts as true; the setter logs every assignment, even one that does not change the
            /// value.
            /// </summary>
            private bool displayAlerts = true;

            public FakeApplication(List<string> calls) => this.calls = calls;

            public bool DisplayAlerts
            {
                get => displayAlerts;
                set
                {
                    displayAlerts = value;
                    calls.Add("DisplayAlerts=" + value);
                }
            }

            public string Version => "16.0";
            public Workbook ActiveWorkbook { get; set; }
            public bool Visible { get; set; }
            public bool Interactive { get; set; } = true;
            public XlWindowState WindowState { get; set; }
            public Workbooks Workbooks => null;
            public RecentFiles RecentFiles => null;
            public CommandBars CommandBars => null;
            public dynamic ExecuteExcel4Macro(string String) => true;
            public void Quit() { }
        }

        public class FakeWindows : Windows
        {
            private readonly Window window;

            public FakeWindows(Window window) => this.window = window;

            public int Count => 1;
            /// <summary>
            /// Ignores the index, so any index returns the single window.
            /// </summary>
            public Window this[object Index] => window;
            public IEnumerator GetEnumerator() => new[] { window }.GetEnumerator();
        }

        public class FakeWindow : Window
        {
            /// <summary>
            /// Declared dynamic like the interop caption, so the test reads back whatever object
            /// ExcelDocument wrote.
            /// </summary>
            public dynamic Caption { get; set; } = "Budget.xlsx";
            public bool Visible { get; set; } = true;
            public int Hwnd => 1;
            public XlWindowState WindowState { get; set; }
        }
    }
}
