using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using ZentaNor.Client.AddIn;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Decorators.Contract.DecoratorFactories;
using ZentaNor.IoC.SimpleInjector;

namespace ZentaNor.Client.WordAddIn
{
    /// <summary>
    /// The Word add-in as Office loads it: Word asks for its ribbon, which builds the add-in's container; Word's start and end
    /// start and stop the add-in (WordAddIn). It is the add-in's Office application: Word's documents and save formats.
    /// </summary>
    public sealed partial class ThisAddIn : IOfficeApplication
    {
        private readonly Dictionary<string, CompareDocumentsData> comparedDocuments = new Dictionary<string, CompareDocumentsData>(StringComparer.OrdinalIgnoreCase);

        private IExceptionLogger exceptionLogger;
        private IProcessesHelper processesHelper;
        private FileNameFormatTemplateHelper fileNameFormatTemplateHelper;

        public static IRibbonUI RibbonUI { get; set; }

        /// <summary>A document can be saved as an attachment when Word made it by comparing documents of ZentaNor.</summary>
        public static bool IsSaveDocumentAsAttachmentButtonEnabled => Globals.ThisAddIn.GetCompareDataForActiveDocument() != null;

        public IMarshalWrapper MarshalWrapper { get; private set; }

        /// <summary>The documents Word opens for the add-in's own work (the two documents of a comparison).</summary>
        public List<Document> NotTrackingDocuments { get; } = new List<Document>();

        public string SupportedFileTypesForComparison => "doc,docx,docm,dot,dotx,dotm,rtf,odt";

        public OfficeVersions OfficeVersion => AddInHelper.GetOfficeVersion(Application.Version);

        public OfficeApplications OfficeApplication => OfficeApplications.Word;

        public string SupportedFileTypesForOpen => SupportedFileTypesForComparison;

        public IList<DocumentTypeFilterItem> SupportedFileTypesForSave { get; } = new List<DocumentTypeFilterItem>
        {
            new DocumentTypeFilterItem { Title = "Word Document (*.docx)", Extension = "docx", SaveAsType = (int)WdSaveFormat.wdFormatXMLDocument },
            new DocumentTypeFilterItem { Title = "Word Macro-Enabled Document (*.docm)", Extension = "docm", SaveAsType = (int)WdSaveFormat.wdFormatXMLDocumentMacroEnabled },
            new DocumentTypeFilterItem { Title = "Word 97-2003 Document (*.doc)", Extension = "doc", SaveAsType = (int)WdSaveFormat.wdFormatDocument },
            new DocumentTypeFilterItem { Title = "Word Template (*.dotx)", Extension = "dotx", SaveAsType = (int)WdSaveFormat.wdFormatXMLTemplate },
            new DocumentTypeFilterItem { Title = "Word Macro-Enabled Template (*.dotm)", Extension = "dotm", SaveAsType = (int)WdSaveFormat.wdFormatXMLTemplateMacroEnabled },
            new DocumentTypeFilterItem { Title = "Word 97-2003 Template (*.dot)", Extension = "dot", SaveAsType = (int)WdSaveFormat.wdFormatTemplate },
            new DocumentTypeFilterItem { Title = "Rich Text Format (*.rtf)", Extension = "rtf", SaveAsType = (int)WdSaveFormat.wdFormatRTF },
            new DocumentTypeFilterItem { Title = "OpenDocument Text (*.odt)", Extension = "odt", SaveAsType = (int)WdSaveFormat.wdFormatOpenDocumentText },
            new DocumentTypeFilterItem { Title = "PDF (*.pdf)", Extension = "pdf", SaveAsType = (int)WdSaveFormat.wdFormatPDF, IsExport = true }
        };

        public DocumentTypeFilterItem DefaultSaveFormat => SupportedFileTypesForSave[0];

        public IDocument Open(string fileName, bool readOnly)
            => GetOfficeDocument(Application.Documents.Open(fileName, ReadOnly: readOnly));

        public IDocument GetDocument(string localFileName)
            => Application.Documents.OfType<Document>()
                .Where(document => string.Equals(document.FullName, localFileName, StringComparison.OrdinalIgnoreCase))
                .Select(GetOfficeDocument)
                .FirstOrDefault();

        public IOfficeDocument GetActiveDocument()
            => Application.Documents.Count == 0 ? null : GetOfficeDocument(Application.ActiveDocument);

        public IOfficeDocument GetOfficeDocument(Document document)
            => new WordDocument(document, exceptionLogger, processesHelper, fileNameFormatTemplateHelper,
                comparedDocuments.TryGetValue(document.FullName, out var compareDocumentsData) ? compareDocumentsData : null);

        public CompareDocumentsData GetCompareDataForActiveDocument()
            => GetActiveDocument()?.CompareDocumentsData;

        public void RegisterNewComparedDocument(string fileName, CompareDocumentsData compareDocumentsData)
            => comparedDocuments[fileName] = compareDocumentsData;

        public void InvalidateControl(string controlId)
            => RibbonUI?.InvalidateControl(controlId);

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
                { typeof(IProcessesHelper), instance => processesHelper = (IProcessesHelper)instance },
                { typeof(FileNameFormatTemplateHelper), instance => fileNameFormatTemplateHelper = (FileNameFormatTemplateHelper)instance },
                { typeof(IMarshalWrapper), instance => MarshalWrapper = (IMarshalWrapper)instance },
                { typeof(IOfflineModeManager), instance => ribbon.OfflineModeManager = (IOfflineModeManager)instance },
                { typeof(IEventStream), instance => ribbon.GlobalEvents = (IEventStream)instance },
                { typeof(WordAddIn), instance => ribbon.AddIn = (WordAddIn)instance }
            });

            ribbon.Initialize();
            ribbon.SubscribeEvents();

            return ribbon;
        }

        /// <summary>Hands outside callers the add-in's COM utilities (open and save through the add-in).</summary>
        protected override object RequestComAddInAutomationService()
            => InjectionContainer.Current.Resolve<ZentaNor.Client.COM.Interfaces.IRenviDexAddInUtilities4>();
    }
}
