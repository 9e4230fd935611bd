using System;
using System.Collections.Generic;
using Microsoft.Office.Core;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Decorators.Contract.DecoratorFactories;
using ZentaNor.IoC.Interfaces;
using ZentaNor.IoC.SimpleInjector;

namespace ZentaNor.Client.AddIn
{
    /// <summary>
    /// The ThisAddIn of a document add-in (Word, Excel, Visio, PowerPoint) as Office loads it, in the shape of Outlook's: the
    /// loader hands in the factory and the host's services and Initialize takes the Office application from them; Office asks
    /// for the ribbon, which builds the add-in's container, and the add-in and the services its ThisAddIn and ribbon hold are
    /// taken from it; FinishInitialization raises Startup, which starts the add-in. Outside callers get its COM utilities.
    /// </summary>
    public abstract class DocumentApplicationThisAddInBase<TApplication> : Microsoft.Office.Tools.AddInBase
    {
        protected DocumentApplicationThisAddInBase(object factory, IServiceProvider serviceProvider)
            : base(factory, serviceProvider, "AddIn", "ThisAddIn")
        {
        }

        public TApplication Application { get; private set; }

        public IMarshalWrapper MarshalWrapper { get; private set; }

        protected IExceptionLogger ExceptionLogger { get; private set; }

        protected IProcessesHelper ProcessesHelper { get; private set; }

        protected FileNameFormatTemplateHelper FileNameFormatTemplateHelper { get; private set; }

        protected override void Initialize()
        {
            base.Initialize();
            Application = GetHostItem<TApplication>(typeof(TApplication), "Application");
        }

        protected override void FinishInitialization()
            => OnStartup();

        /// <summary>Makes the add-in's ribbon in the container and adds what its own ribbon takes from the container (the add-in).</summary>
        protected abstract DocumentApplicationRibbonBase CreateRibbon(IInjectionContainer container, IRegistrationsComparer registrationsComparer,
            ISimpleInjectorRegistrationFactory registrationFactory, IDictionary<Type, Action<object>> initializationActions);

        protected override IRibbonExtensibility CreateRibbonExtensibilityObject()
        {
            var container = ContainerFactory.CreateContainer();

            InjectionContainer.ExtensibilityContainer = container;
            InjectionContainer.Current = container;
            DecoratorsInjectionContainer.Current = container;

            DocumentApplicationRibbonBase ribbon = null;
            var initializationActions = new Dictionary<Type, Action<object>>
            {
                { typeof(IExceptionLogger), instance => ribbon.ExceptionLogger = ExceptionLogger = (IExceptionLogger)instance },
                { typeof(IMarshalWrapper), instance => MarshalWrapper = (IMarshalWrapper)instance },
                { typeof(IProcessesHelper), instance => ProcessesHelper = (IProcessesHelper)instance },
                { typeof(FileNameFormatTemplateHelper), instance => FileNameFormatTemplateHelper = (FileNameFormatTemplateHelper)instance },
                { typeof(IOfflineModeManager), instance => ribbon.OfflineModeManager = (IOfflineModeManager)instance },
                { typeof(IEventStream), instance => ribbon.GlobalEvents = (IEventStream)instance }
            };
            ribbon = CreateRibbon(container, new RegistrationsComparer(), new SimpleInjectorRegistrationFactory(), initializationActions);
            ribbon.SetCultureFromSettings();

            container.BuildUp(initializationActions);
            // As the client's start: the view models' UI work goes to Office's UI thread (the ribbon's), their errors to the log.
            new Presentation.RxExceptionHandler(ExceptionLogger).Initialize();

            ribbon.Initialize();

            return ribbon;
        }

        /// <summary>Hands outside callers the add-in's COM utilities (open and save through the add-in).</summary>
        protected override object RequestComAddInAutomationService()
            => InjectionContainer.Current.Resolve<ZentaNor.Client.COM.Interfaces.IRenviDexAddInUtilities4>();
    }
}
