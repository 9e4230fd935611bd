using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using ZentaNor.Client.AddIn;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Decorators.Contract.DecoratorFactories;
using ZentaNor.IoC.SimpleInjector;

namespace ZentaNor.Client.PowerPointAddIn
{
    /// <summary>
    /// The PowerPoint add-in as Office loads it: PowerPoint asks for its ribbon, which builds the add-in's container; PowerPoint's
    /// start and end start and stop the add-in (PowerPointAddIn). It is the add-in's Office application: its presentations and save formats.
    /// </summary>
    public sealed partial class ThisAddIn : IOfficeApplication
    {
        private IExceptionLogger exceptionLogger;
        private IProcessesHelper processesHelper;

        public OfficeVersions OfficeVersion => AddInHelper.GetOfficeVersion(Application.Version);

        public OfficeApplications OfficeApplication => OfficeApplications.PowerPoint;

        public string SupportedFileTypesForOpen => "pptx,pptm,ppt,ppsx,pps,potx";

        public IList<DocumentTypeFilterItem> SupportedFileTypesForSave { get; } = new List<DocumentTypeFilterItem>
        {
            new DocumentTypeFilterItem { Title = "PowerPoint Presentation (*.pptx)", Extension = "pptx", SaveAsType = 24 },
            new DocumentTypeFilterItem { Title = "PowerPoint Macro-Enabled Presentation (*.pptm)", Extension = "pptm", SaveAsType = 25 },
            new DocumentTypeFilterItem { Title = "PowerPoint 97-2003 Presentation (*.ppt)", Extension = "ppt", SaveAsType = 1 },
            new DocumentTypeFilterItem { Title = "PowerPoint Show (*.ppsx)", Extension = "ppsx", SaveAsType = 28 },
            new DocumentTypeFilterItem { Title = "PDF (*.pdf)", Extension = "pdf", SaveAsType = (int)PpFixedFormatType.ppFixedFormatTypePDF, IsExport = true }
        };

        public DocumentTypeFilterItem DefaultSaveFormat => SupportedFileTypesForSave[0];

        public IDocument Open(string fileName, bool readOnly)
            => GetOfficeDocument(Application.Presentations.Open(fileName, readOnly ? MsoTriState.msoTrue : MsoTriState.msoFalse));

        public IDocument GetDocument(string localFileName)
            => Application.Presentations.OfType<Microsoft.Office.Interop.PowerPoint.Presentation>()
                .Where(presentation => string.Equals(presentation.FullName, localFileName, StringComparison.OrdinalIgnoreCase))
                .Select(GetOfficeDocument)
                .FirstOrDefault();

        public IOfficeDocument GetActiveDocument()
            => Application.Presentations.Count == 0 ? null : GetOfficeDocument(Application.ActivePresentation);

        private IOfficeDocument GetOfficeDocument(Microsoft.Office.Interop.PowerPoint.Presentation presentation)
            => new PowerPointDocument(presentation, exceptionLogger, processesHelper, false);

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
                { typeof(IOfflineModeManager), instance => ribbon.OfflineModeManager = (IOfflineModeManager)instance },
                { typeof(IEventStream), instance => ribbon.GlobalEvents = (IEventStream)instance },
                { typeof(PowerPointAddIn), instance => ribbon.AddIn = (PowerPointAddIn)instance }
            });

            ribbon.Initialize();

            return ribbon;
        }

        /// <summary>Hands outside callers the add-in's COM utilities (open and save through the add-in).</summary>
        protected override object RequestComAddInAutomationService()
            => InjectionContainer.Current.Resolve<ZentaNor.Client.COM.Interfaces.IRenviDexAddInUtilities4>();
    }
}
