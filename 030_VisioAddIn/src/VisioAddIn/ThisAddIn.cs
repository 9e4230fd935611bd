using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Visio;
using ZentaNor.Client.AddIn;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Decorators.Contract.DecoratorFactories;
using ZentaNor.IoC.SimpleInjector;

namespace ZentaNor.Client.VisioAddIn
{
    /// <summary>
    /// The Visio add-in as Office loads it: Visio asks for its ribbon, which builds the add-in's container; Visio's start and end
    /// start and stop the add-in (VisioAddIn). It is the add-in's Office application: Visio's drawings and save formats.
    /// </summary>
    public sealed partial class ThisAddIn : IOfficeApplication
    {
        private const short OpenReadOnly = 2;

        private IExceptionLogger exceptionLogger;
        private IMarshalWrapper marshalWrapper;
        private IProcessesHelper processesHelper;

        public OfficeVersions OfficeVersion => AddInHelper.GetOfficeVersion(Application.Version);

        public OfficeApplications OfficeApplication => OfficeApplications.Visio;

        public string SupportedFileTypesForOpen => "vsdx,vsd,vsdm,vstx,vssx,vss";

        public IList<DocumentTypeFilterItem> SupportedFileTypesForSave { get; } = new List<DocumentTypeFilterItem>
        {
            new DocumentTypeFilterItem { Title = Properties.Resources.VsdxExtension, Extension = "vsdx", SaveAsType = -1 },
            new DocumentTypeFilterItem { Title = Properties.Resources.VsdExtension, Extension = "vsd", SaveAsType = -1 },
            new DocumentTypeFilterItem { Title = Properties.Resources.VsdmExtesion, Extension = "vsdm", SaveAsType = -1 },
            new DocumentTypeFilterItem { Title = Properties.Resources.VstxExtension, Extension = "vstx", SaveAsType = -1 },
            new DocumentTypeFilterItem { Title = "PDF (*.pdf)", Extension = "pdf", SaveAsType = (int)VisFixedFormatTypes.visFixedFormatPDF, IsExport = true }
        };

        public DocumentTypeFilterItem DefaultSaveFormat => SupportedFileTypesForSave[0];

        public IDocument Open(string fileName, bool readOnly)
            => GetOfficeDocument(Application.Documents.OpenEx(fileName, readOnly ? OpenReadOnly : (short)0));

        public IDocument GetDocument(string localFileName)
            => Application.Documents.OfType<Document>()
                .Where(document => string.Equals(document.FullName, localFileName, StringComparison.OrdinalIgnoreCase))
                .Select(GetOfficeDocument)
                .FirstOrDefault();

        public IOfficeDocument GetActiveDocument()
            => Application.ActiveDocument == null ? null : GetOfficeDocument(Application.ActiveDocument);

        private IOfficeDocument GetOfficeDocument(Document document)
            => new VisioDocument(document, exceptionLogger, marshalWrapper, processesHelper, false);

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
                { typeof(ITaskFactoryHelper), instance => ribbon.TaskFactoryHelper = (ITaskFactoryHelper)instance },
                { typeof(IOfflineModeManager), instance => ribbon.OfflineModeManager = (IOfflineModeManager)instance },
                { typeof(IEventStream), instance => ribbon.GlobalEvents = (IEventStream)instance },
                { typeof(VisioAddIn), instance => ribbon.AddIn = (VisioAddIn)instance }
            });

            ribbon.Initialize();

            return ribbon;
        }

        /// <summary>Hands outside callers the add-in's COM utilities (open and save through the add-in).</summary>
        protected override object RequestComAddInAutomationService()
            => InjectionContainer.Current.Resolve<ZentaNor.Client.COM.Interfaces.IRenviDexAddInUtilities4>();
    }
}
