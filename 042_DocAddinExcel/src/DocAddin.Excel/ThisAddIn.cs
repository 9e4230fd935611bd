/*
 * Adapts Excel to the add-in's IOfficeApplication: it names the file types it opens and saves,
 * opens or finds workbooks, and wraps each one in a new ExcelDocument. The constructor stores the
 * instance in Globals so the ribbon can reach Excel's command bars. CreateRibbon builds the ribbon
 * and registers an action that hands the ExcelAddIn instance to that ribbon once the container
 * creates it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Excel;
using ZentaNor.Client.AddIn;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.IoC.Interfaces;
using ZentaNor.IoC.SimpleInjector;

namespace ZentaNor.Client.ExcelAddIn
{
    /// <summary>
    /// The Excel add-in as Office loads it: Excel asks for its ribbon, which builds the add-in's container; Excel's start and end
    /// start and stop the add-in (ExcelAddIn). It is the add-in's Office application: Excel's workbooks and save formats.
    /// </summary>
    [Microsoft.VisualStudio.Tools.Applications.Runtime.StartupObject(0)]
    public sealed class ThisAddIn : DocumentApplicationThisAddInBase<Application>, IOfficeApplication
    {
        public ThisAddIn(Microsoft.Office.Tools.Factory factory, IServiceProvider serviceProvider)
            : base(factory, serviceProvider)
            => Globals.ThisAddIn = this;

        /// <summary>
        /// Derived from Excel's own version string on every read.
        /// </summary>
        public OfficeVersions OfficeVersion => AddInHelper.GetOfficeVersion(Application.Version);

        public OfficeApplications OfficeApplication => OfficeApplications.Excel;

        /// <summary>
        /// Extensions are listed without dots and separated by commas.
        /// </summary>
        public string SupportedFileTypesForOpen => "xlsx,xlsm,xlsb,xls,xltx,xltm,csv";

        /// <summary>
        /// Order matters, because the first entry is DefaultSaveFormat; the PDF entry is marked
        /// IsExport and takes its type from XlFixedFormatType.xlTypePDF.
        /// </summary>
        public IList<DocumentTypeFilterItem> SupportedFileTypesForSave { get; } = new List<DocumentTypeFilterItem>
        {
            new DocumentTypeFilterItem { Title = "Excel Workbook (*.xlsx)", Extension = "xlsx", SaveAsType = 51 },
            new DocumentTypeFilterItem { Title = "Excel Macro-Enabled Workbook (*.xlsm)", Extension = "xlsm", SaveAsType = 52 },
            new DocumentTypeFilterItem { Title = "Excel Binary Workbook (*.xlsb)", Extension = "xlsb", SaveAsType = 50 },
            new DocumentTypeFilterItem { Title = "Excel 97-2003 Workbook (*.xls)", Extension = "xls", SaveAsType = 56 },
            new DocumentTypeFilterItem { Title = "CSV (*.csv)", Extension = "csv", SaveAsType = 6 },
            new DocumentTypeFilterItem { Title = "PDF (*.pdf)", Extension = "pdf", SaveAsType = (int)XlFixedFormatType.xlTypePDF, IsExport = true }
        };

        /// <summary>
        /// This is the .xlsx entry as long as the list keeps its order; the list can be changed, so
        /// a change at index 0 changes the default.
        /// </summary>
        public DocumentTypeFilterItem DefaultSaveFormat => SupportedFileTypesForSave[0];

        public IDocument Open(string fileName, bool readOnly)
            => GetOfficeDocument(Application.Workbooks.Open(fileName, ReadOnly: readOnly));

        public IDocument GetDocument(string localFileName)
            => Application.Workbooks.OfType<Workbook>()
                .Where(workbook => string.Equals(workbook.FullName, localFileName, StringComparison.OrdinalIgnoreCase))
                .Select(GetOfficeDocument)
                .FirstOrDefault();

        public IOfficeDocument GetActiveDocument()
            => Application.ActiveWorkbook == null ? null : GetOfficeDocument(Application.ActiveWorkbook);

        private IOfficeDocument GetOfficeDocument(Workbook workbook)
            => new ExcelDocument(workbook, ExceptionLogger, ProcessesHelper, MarshalWrapper, false, FileNameFormatTemplateHelper);

        protected override DocumentApplicationRibbonBase CreateRibbon(IInjectionContainer container, IRegistrationsComparer registrationsComparer,
            ISimpleInjectorRegistrationFactory registrationFactory, IDictionary<Type, Action<object>> initializationActions)
        {
            var ribbon = new Ribbon(this, container, registrationsComparer, registrationFactory);
            // Keyed by ExcelAddIn, so when that type is initialized its instance is handed to this
            // ribbon's AddIn.
            initializationActions.Add(typeof(ExcelAddIn), instance => ribbon.AddIn = (ExcelAddIn)instance);
            return ribbon;
        }
    }

    internal static class Globals
    {
        /// <summary>
        /// Set by the ThisAddIn constructor and read by Ribbon for Excel's command bars.
        /// </summary>
        internal static ThisAddIn ThisAddIn { get; set; }
    }
}
