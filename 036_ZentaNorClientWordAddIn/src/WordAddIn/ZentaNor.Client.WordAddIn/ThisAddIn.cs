/*
 * Hosts the add-in inside Word and gives the rest of the client a Word-specific view of it. It
 * opens, finds and wraps Word documents as WordDocument objects, lists the formats offered for
 * opening, comparing and saving, runs macros and invalidates ribbon controls. Documents produced
 * by a comparison are registered by full file name, and every wrapper built later for that name
 * carries the comparison data. The constructor stores the instance in Globals so that static
 * members can reach it. CreateRibbon sets the ribbon's AddIn once the container builds the
 * WordAddIn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using ZentaNor.Client.AddIn;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.IoC.Interfaces;
using ZentaNor.IoC.SimpleInjector;

namespace ZentaNor.Client.WordAddIn
{
    /// <summary>
    /// The Word add-in as Office loads it: Word asks for its ribbon, which builds the add-in's container; Word's start and end
    /// start and stop the add-in (WordAddIn). It is the add-in's Office application: Word's documents and save formats.
    /// </summary>
    [Microsoft.VisualStudio.Tools.Applications.Runtime.StartupObject(0)]
    public sealed class ThisAddIn : DocumentApplicationThisAddInBase<Application>, IOfficeApplication, IVbaMacro
    {
        /// <summary>
        /// These are the two HRESULTs that RunMacro tells apart; unchecked lets these high-bit hex
        /// literals be stored as negative int values.
        /// </summary>
        private const int UnknownName = unchecked((int)0x80020006);
        private const int BadParameterCount = unchecked((int)0x8002000E);

        /// <summary>
        /// Keyed by full file name, ignoring case; registering the same name again replaces the
        /// earlier entry.
        /// </summary>
        private readonly Dictionary<string, CompareDocumentsData> comparedDocuments = new Dictionary<string, CompareDocumentsData>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Globals is set here so that static members such as
        /// IsSaveDocumentAsAttachmentButtonEnabled can reach this instance.
        /// </summary>
        public ThisAddIn(Microsoft.Office.Tools.Factory factory, IServiceProvider serviceProvider)
            : base(factory, serviceProvider)
            => Globals.ThisAddIn = this;

        /// <summary>
        /// Static and nullable; InvalidateControl does nothing until it is set.
        /// </summary>
        public static IRibbonUI RibbonUI { get; set; }

        /// <summary>A document can be saved as an attachment when Word made it by comparing documents of ZentaNor.</summary>
        public static bool IsSaveDocumentAsAttachmentButtonEnabled => Globals.ThisAddIn.GetCompareDataForActiveDocument() != null;

        /// <summary>The documents Word opens for the add-in's own work (the two documents of a comparison).</summary>
        public List<Document> NotTrackingDocuments { get; } = new List<Document>();

        /// <summary>
        /// Extensions are comma-separated and have no dots; opening accepts the same list.
        /// </summary>
        public string SupportedFileTypesForComparison => "doc,docx,docm,dot,dotx,dotm,rtf,odt";

        public OfficeVersions OfficeVersion => AddInHelper.GetOfficeVersion(Application.Version);

        public OfficeApplications OfficeApplication => OfficeApplications.Word;

        public string SupportedFileTypesForOpen => SupportedFileTypesForComparison;

        /// <summary>
        /// Order matters: DefaultSaveFormat takes the first entry, which is .docx. SaveAsType holds
        /// a WdSaveFormat value as an int. The PDF entry is marked IsExport, so WordDocument
        /// exports it through ExportAsFixedFormat instead of saving it.
        /// </summary>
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

        /// <summary>
        /// Compares full paths ignoring case; returns null when no open document matches, and only
        /// the first match is wrapped.
        /// </summary>
        public IDocument GetDocument(string localFileName)
            => Application.Documents.OfType<Document>()
                .Where(document => string.Equals(document.FullName, localFileName, StringComparison.OrdinalIgnoreCase))
                .Select(GetOfficeDocument)
                .FirstOrDefault();

        /// <summary>
        /// The count is checked first, so ActiveDocument is never read while no document is open;
        /// in that case the result is null.
        /// </summary>
        public IOfficeDocument GetActiveDocument()
            => Application.Documents.Count == 0 ? null : GetOfficeDocument(Application.ActiveDocument);

        /// <summary>
        /// Builds a new wrapper on every call; compare data is attached only when the document's
        /// full name was registered.
        /// </summary>
        public IOfficeDocument GetOfficeDocument(Document document)
            => new WordDocument(document, ExceptionLogger, ProcessesHelper, FileNameFormatTemplateHelper,
                comparedDocuments.TryGetValue(document.FullName, out var compareDocumentsData) ? compareDocumentsData : null);

        public CompareDocumentsData GetCompareDataForActiveDocument()
            => GetActiveDocument()?.CompareDocumentsData;

        public void RegisterNewComparedDocument(string fileName, CompareDocumentsData compareDocumentsData)
            => comparedDocuments[fileName] = compareDocumentsData;

        /// <summary>
        /// Runs the public macro <paramref name="name"/> of the active document's project with the given arguments; answers false where
        /// the document has no such macro. A macro that takes fewer parameters is reported with TooManyParametersOnRunMacro.
        /// </summary>
        public bool RunMacro(string name, params object[] args)
        {
            // ActiveDocument is read before the try, so only errors from the invocation itself are
            // filtered below. InvokeMember calls the macro late-bound on the document object; any
            // COM error other than the two below propagates unchanged.
            var document = Application.ActiveDocument;
            try
            {
                document.GetType().InvokeMember(name, BindingFlags.InvokeMethod, null, document, args);
                return true;
            }
            catch (COMException ex) when (ex.ErrorCode == UnknownName)
            {
                return false;
            }
            catch (COMException ex) when (ex.ErrorCode == BadParameterCount)
            {
                throw new InvalidOperationException(AddIn.Properties.Resources.TooManyParametersOnRunMacro, ex);
            }
        }

        public void InvalidateControl(string controlId)
            => RibbonUI?.InvalidateControl(controlId);

        /// <summary>
        /// The initialization action sets the ribbon's AddIn when the container creates the
        /// WordAddIn instance.
        /// </summary>
        protected override DocumentApplicationRibbonBase CreateRibbon(IInjectionContainer container, IRegistrationsComparer registrationsComparer,
            ISimpleInjectorRegistrationFactory registrationFactory, IDictionary<Type, Action<object>> initializationActions)
        {
            var ribbon = new Ribbon(this, container, registrationsComparer, registrationFactory);
            initializationActions.Add(typeof(WordAddIn), instance => ribbon.AddIn = (WordAddIn)instance);
            return ribbon;
        }

        protected override IRibbonExtensibility CreateRibbonExtensibilityObject()
        {
            // The cast expects the base to return the Ribbon built by CreateRibbon; its events are
            // subscribed before Word receives the ribbon.
            var ribbon = base.CreateRibbonExtensibilityObject();
            ((Ribbon)ribbon).SubscribeEvents();
            return ribbon;
        }
    }

    /// <summary>
    /// A static holder, filled by the ThisAddIn constructor.
    /// </summary>
    internal static class Globals
    {
        internal static ThisAddIn ThisAddIn { get; set; }
    }
}
