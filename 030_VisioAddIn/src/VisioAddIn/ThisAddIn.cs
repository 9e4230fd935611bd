/*
 * Connects the Visio application to the add-in's shared document code. It reports the Visio
 * version and the formats Visio can open and save, and it opens or finds drawings, wrapping each
 * Visio Document in a new VisioDocument. The constructor registers the instance in
 * Globals.ThisAddIn. CreateRibbon builds the ribbon and registers two actions that hand the ribbon
 * its task factory helper and the VisioAddIn instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Visio;
using ZentaNor.Client.AddIn;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.IoC.Interfaces;
using ZentaNor.IoC.SimpleInjector;

namespace ZentaNor.Client.VisioAddIn
{
    /// <summary>
    /// The Visio add-in as Office loads it: Visio asks for its ribbon, which builds the add-in's container; Visio's start and end
    /// start and stop the add-in (VisioAddIn). It is the add-in's Office application: Visio's drawings and save formats.
    /// </summary>
    [Microsoft.VisualStudio.Tools.Applications.Runtime.StartupObject(0)]
    public sealed class ThisAddIn : DocumentApplicationThisAddInBase<Application>, IOfficeApplication
    {
        /// <summary>
        /// Flag passed to Documents.OpenEx when a read-only open is asked for; 0 is passed
        /// otherwise.
        /// </summary>
        private const short OpenReadOnly = 2;

        /// <summary>
        /// Sets the static Globals.ThisAddIn, which stays null until this constructor has run.
        /// </summary>
        public ThisAddIn(Microsoft.Office.Tools.Factory factory, IServiceProvider serviceProvider)
            : base(factory, serviceProvider)
            => Globals.ThisAddIn = this;

        public OfficeVersions OfficeVersion => AddInHelper.GetOfficeVersion(Application.Version);

        public OfficeApplications OfficeApplication => OfficeApplications.Visio;

        /// <summary>
        /// Extensions without dots, separated by commas.
        /// </summary>
        public string SupportedFileTypesForOpen => "vsdx,vsd,vsdm,vstx,vssx,vss";

        /// <summary>
        /// SaveAsType is -1 for every entry but PDF, which alone carries a fixed-format type and
        /// IsExport. The image extensions must stay as DocumentTypeFilterItemExtensions lists them;
        /// it compares them without the dot and ignoring case.
        /// </summary>
        public IList<DocumentTypeFilterItem> SupportedFileTypesForSave { get; } = new List<DocumentTypeFilterItem>
        {
            new DocumentTypeFilterItem { Title = Properties.Resources.VsdxExtension, Extension = "vsdx", SaveAsType = -1 },
            new DocumentTypeFilterItem { Title = Properties.Resources.VsdExtension, Extension = "vsd", SaveAsType = -1 },
            new DocumentTypeFilterItem { Title = Properties.Resources.VsdmExtesion, Extension = "vsdm", SaveAsType = -1 },
            new DocumentTypeFilterItem { Title = Properties.Resources.VstxExtension, Extension = "vstx", SaveAsType = -1 },
            new DocumentTypeFilterItem { Title = "PDF (*.pdf)", Extension = "pdf", SaveAsType = (int)VisFixedFormatTypes.visFixedFormatPDF, IsExport = true },
            // The images exported from the active page (VisioDocument); the raster ones take the raster export settings first.
            new DocumentTypeFilterItem { Title = "PNG Portable Network Graphics (*.png)", Extension = "png", SaveAsType = -1 },
            new DocumentTypeFilterItem { Title = "JPEG File Interchange Format (*.jpg)", Extension = "jpg", SaveAsType = -1 },
            new DocumentTypeFilterItem { Title = "Graphics Interchange Format (*.gif)", Extension = "gif", SaveAsType = -1 },
            new DocumentTypeFilterItem { Title = "Windows Bitmap (*.bmp)", Extension = "bmp", SaveAsType = -1 },
            new DocumentTypeFilterItem { Title = "Tag Image File Format (*.tif)", Extension = "tif", SaveAsType = -1 },
            new DocumentTypeFilterItem { Title = "Scalable Vector Graphics (*.svg)", Extension = "svg", SaveAsType = -1 },
            new DocumentTypeFilterItem { Title = "Enhanced Metafile (*.emf)", Extension = "emf", SaveAsType = -1 },
            new DocumentTypeFilterItem { Title = "Windows Metafile (*.wmf)", Extension = "wmf", SaveAsType = -1 }
        };

        /// <summary>
        /// The first entry, vsdx, is the default, so reordering the list changes the default
        /// format.
        /// </summary>
        public DocumentTypeFilterItem DefaultSaveFormat => SupportedFileTypesForSave[0];

        public IDocument Open(string fileName, bool readOnly)
            => GetOfficeDocument(Application.Documents.OpenEx(fileName, readOnly ? OpenReadOnly : (short)0));

        /// <summary>
        /// Matches FullName ignoring case and returns null when no open drawing has that path; each
        /// call wraps the match in a new VisioDocument.
        /// </summary>
        public IDocument GetDocument(string localFileName)
            => Application.Documents.OfType<Document>()
                .Where(document => string.Equals(document.FullName, localFileName, StringComparison.OrdinalIgnoreCase))
                .Select(GetOfficeDocument)
                .FirstOrDefault();

        /// <summary>
        /// Null when Visio has no active drawing.
        /// </summary>
        public IOfficeDocument GetActiveDocument()
            => Application.ActiveDocument == null ? null : GetOfficeDocument(Application.ActiveDocument);

        private IOfficeDocument GetOfficeDocument(Document document)
            => new VisioDocument(document, ExceptionLogger, MarshalWrapper, ProcessesHelper, false);

        /// <summary>
        /// The two actions are keyed by type; each casts the object it receives to that type and
        /// sets it on the ribbon.
        /// </summary>
        protected override DocumentApplicationRibbonBase CreateRibbon(IInjectionContainer container, IRegistrationsComparer registrationsComparer,
            ISimpleInjectorRegistrationFactory registrationFactory, IDictionary<Type, Action<object>> initializationActions)
        {
            var ribbon = new Ribbon(this, container, registrationsComparer, registrationFactory);
            initializationActions.Add(typeof(ITaskFactoryHelper), instance => ribbon.TaskFactoryHelper = (ITaskFactoryHelper)instance);
            initializationActions.Add(typeof(VisioAddIn), instance => ribbon.AddIn = (VisioAddIn)instance);
            return ribbon;
        }
    }

    internal static class Globals
    {
        internal static ThisAddIn ThisAddIn { get; set; }
    }
}
