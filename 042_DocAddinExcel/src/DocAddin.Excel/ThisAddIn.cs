using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using ZentaNor.Client.AddIn;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Decorators.Contract.DecoratorFactories;
using ZentaNor.IoC.SimpleInjector;

namespace ZentaNor.Client.ExcelAddIn
{
    /// <summary>
    /// The Excel add-in as Office loads it: Excel asks for its ribbon, which builds the add-in's container; Excel's start and end
    /// start and stop the add-in (ExcelAddIn). It is the add-in's Office application: Excel's workbooks and save formats.
    /// </summary>
    public sealed partial class ThisAddIn : IOfficeApplication
    {
        private IExceptionLogger exceptionLogger;
        private IMarshalWrapper marshalWrapper;
        private IProcessesHelper processesHelper;
        private ZentaNor.Client.Common.Helpers.FileNameFormatTemplateHelper fileNameFormatTemplateHelper;

        public OfficeVersions OfficeVersion => AddInHelper.GetOfficeVersion(Application.Version);

        public OfficeApplications OfficeApplication => OfficeApplications.Excel;

        public string SupportedFileTypesForOpen => "xlsx,xlsm,xlsb,xls,xltx,xltm,csv";

        public IList<DocumentTypeFilterItem> SupportedFileTypesForSave { get; } = new List<DocumentTypeFilterItem>
        {
            new DocumentTypeFilterItem { Title = "Excel Workbook (*.xlsx)", Extension = "xlsx", SaveAsType = 51 },
            new DocumentTypeFilterItem { Title = "Excel Macro-Enabled Workbook (*.xlsm)", Extension = "xlsm", SaveAsType = 52 },
            new DocumentTypeFilterItem { Title = "Excel Binary Workbook (*.xlsb)", Extension = "xlsb", SaveAsType = 50 },
            new DocumentTypeFilterItem { Title = "Excel 97-2003 Workbook (*.xls)", Extension = "xls", SaveAsType = 56 },
            new DocumentTypeFilterItem { Title = "CSV (*.csv)", Extension = "csv", SaveAsType = 6 },
            new DocumentTypeFilterItem { Title = "PDF (*.pdf)", Extension = "pdf", SaveAsType = (int)XlFixedFormatType.xlTypePDF, IsExport = true }
        };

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
            => new ExcelDocument(workbook, exceptionLogger, processesHelper, marshalWrapper, false, fileNameFormatTemplateHelper);

        protected override IRibbonExtensibility CreateRibbonExtensibilityObject()
        {
            var container = ContainerFactory.CreateContainer();

            InjectionContainer.ExtensibilityContainer = container;
            InjectionContainer.Current = container;
            DecoratorsInjectionContainer.Current = container;

            var ribbon = new Ribbon(this, container, new RegistrationsComparer(), new SimpleInjectorRegistrationFactory());
            ribbon.SetCultureFromSettings();

            container.BuildUp(new Dictionary<Type, Action<object>>
            {
                { typeof(IExceptionLogger), instance => ribbon.ExceptionLogger = exceptionLogger = (IExceptionLogger)instance },
                { typeof(IMarshalWrapper), instance => marshalWrapper = (IMarshalWrapper)instance },
                { typeof(IProcessesHelper), instance => processesHelper = (IProcessesHelper)instance },
                { typeof(ZentaNor.Client.Common.Helpers.FileNameFormatTemplateHelper), instance => fileNameFormatTemplateHelper = (ZentaNor.Client.Common.Helpers.FileNameFormatTemplateHelper)instance },
                { typeof(IOfflineModeManager), instance => ribbon.OfflineModeManager = (IOfflineModeManager)instance },
                { typeof(IEventStream), instance => ribbon.GlobalEvents = (IEventStream)instance },
                { typeof(ExcelAddIn), instance => ribbon.AddIn = (ExcelAddIn)instance }
            });

            ribbon.Initialize();

            return ribbon;
        }

        /// <summary>Hands outside callers the add-in's COM utilities (open and save through the add-in).</summary>
        protected override object RequestComAddInAutomationService()
            => InjectionContainer.Current.Resolve<ZentaNor.Client.COM.Interfaces.IRenviDexAddInUtilities4>();
    }
}
