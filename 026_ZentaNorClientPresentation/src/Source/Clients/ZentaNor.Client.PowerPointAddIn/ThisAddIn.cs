/*
 * Hosts the add-in in PowerPoint and acts as its Office application. The constructor publishes the
 * instance in Globals, where Ribbon reads command bars. CreateRibbon builds the Ribbon and
 * registers an action that hands it the PowerPointAddIn instance. Open, GetDocument and
 * GetActiveDocument wrap presentations as PowerPointDocument objects, and the two file-type lists
 * tell which formats can be opened or saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using ZentaNor.Client.AddIn;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.IoC.Interfaces;
using ZentaNor.IoC.SimpleInjector;

namespace ZentaNor.Client.PowerPointAddIn
{
    /// <summary>
    /// The PowerPoint add-in as Office loads it: PowerPoint asks for its ribbon, which builds the add-in's container; PowerPoint's
    /// start and end start and stop the add-in (PowerPointAddIn). It is the add-in's Office application: its presentations and save formats.
    /// </summary>
    [Microsoft.VisualStudio.Tools.Applications.Runtime.StartupObject(0)]
    public sealed class ThisAddIn : DocumentApplicationThisAddInBase<Microsoft.Office.Interop.PowerPoint.Application>, IOfficeApplication
    {
        /// <summary>
        /// Sets Globals.ThisAddIn as soon as the base constructor returns, so
        /// Ribbon.GetAddInCommandBars can reach Application.
        /// </summary>
        public ThisAddIn(Microsoft.Office.Tools.Factory factory, IServiceProvider serviceProvider)
            : base(factory, serviceProvider)
            => Globals.ThisAddIn = this;

        public OfficeVersions OfficeVersion => AddInHelper.GetOfficeVersion(Application.Version);

        public OfficeApplications OfficeApplication => OfficeApplications.PowerPoint;

        /// <summary>
        /// Comma-separated extensions without dots; pdf is not in this list, so it can be saved but
        /// not opened.
        /// </summary>
        public string SupportedFileTypesForOpen => "pptx,pptm,ppt,ppsx,pps,potx";

        /// <summary>
        /// Filled once per instance. Every entry but PDF has a PowerPoint save type; PDF takes a
        /// fixed-format type and is marked IsExport.
        /// </summary>
        public IList<DocumentTypeFilterItem> SupportedFileTypesForSave { get; } = new List<DocumentTypeFilterItem>
        {
            new DocumentTypeFilterItem { Title = "PowerPoint Presentation (*.pptx)", Extension = "pptx", SaveAsType = 24 },
            new DocumentTypeFilterItem { Title = "PowerPoint Macro-Enabled Presentation (*.pptm)", Extension = "pptm", SaveAsType = 25 },
            new DocumentTypeFilterItem { Title = "PowerPoint 97-2003 Presentation (*.ppt)", Extension = "ppt", SaveAsType = 1 },
            new DocumentTypeFilterItem { Title = "PowerPoint Show (*.ppsx)", Extension = "ppsx", SaveAsType = 28 },
            new DocumentTypeFilterItem { Title = "PDF (*.pdf)", Extension = "pdf", SaveAsType = (int)PpFixedFormatType.ppFixedFormatTypePDF, IsExport = true }
        };

        /// <summary>
        /// The first list entry, pptx; reordering the list changes the default.
        /// </summary>
        public DocumentTypeFilterItem DefaultSaveFormat => SupportedFileTypesForSave[0];

        public IDocument Open(string fileName, bool readOnly)
            => GetOfficeDocument(Application.Presentations.Open(fileName, readOnly ? MsoTriState.msoTrue : MsoTriState.msoFalse));

        /// <summary>
        /// Compares each open presentation's FullName without regard to case, so "C:\Deck.PPTX"
        /// finds C:\deck.pptx; only the first match is wrapped, and no match gives null.
        /// </summary>
        public IDocument GetDocument(string localFileName)
            => Application.Presentations.OfType<Microsoft.Office.Interop.PowerPoint.Presentation>()
                .Where(presentation => string.Equals(presentation.FullName, localFileName, StringComparison.OrdinalIgnoreCase))
                .Select(GetOfficeDocument)
                .FirstOrDefault();

        /// <summary>
        /// Gives null when no presentation is open instead of reading ActivePresentation.
        /// </summary>
        public IOfficeDocument GetActiveDocument()
            => Application.Presentations.Count == 0 ? null : GetOfficeDocument(Application.ActivePresentation);

        /// <summary>
        /// Every call makes a new wrapper, so two calls for one presentation give two distinct
        /// objects.
        /// </summary>
        private IOfficeDocument GetOfficeDocument(Microsoft.Office.Interop.PowerPoint.Presentation presentation)
            => new PowerPointDocument(presentation, ExceptionLogger, ProcessesHelper, false);

        protected override DocumentApplicationRibbonBase CreateRibbon(IInjectionContainer container, IRegistrationsComparer registrationsComparer,
            ISimpleInjectorRegistrationFactory registrationFactory, IDictionary<Type, Action<object>> initializationActions)
        {
            var ribbon = new Ribbon(this, container, registrationsComparer, registrationFactory);
            // Keyed by the PowerPointAddIn type: the action casts the instance it gets and stores
            // it on the ribbon, so Ribbon.GetAddIn stays null until the action runs.
            initializationActions.Add(typeof(PowerPointAddIn), instance => ribbon.AddIn = (PowerPointAddIn)instance);
            return ribbon;
        }
    }

    internal static class Globals
    {
        internal static ThisAddIn ThisAddIn { get; set; }
    }
}
