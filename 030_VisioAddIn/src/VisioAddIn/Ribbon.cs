/*
 * Supplies the Visio add-in's ribbon: it returns the ribbon XML to Office, handles the save-as and
 * send-as-attachment callbacks, and answers the shared base class's requests for the add-in object
 * and the host command bars. The constructor registers the Visio-specific services into the
 * container before Office can call back. Load keeps the IRibbonUI, and InvalidateControl later
 * uses it from a task started through TaskFactoryHelper, so Load has to run first. Every override
 * and callback after the constructor is wrapped the same way: it records a CallInformation, calls
 * OnEntry on a shared trace decorator, and runs the body. On failure, OnException decides whether
 * to rethrow, and OnExit runs last.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Office.Core;
using ZentaNor.Client.AddIn;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Common.Infrastructure;
using DecoratorAddin.Decorators;
using ZentaNor.Decorators.Contract;
using ZentaNor.Decorators.Contract.DecoratorFactories;
using Properties = ZentaNor.Client.VisioAddIn.Properties;
using ZentaNor.IoC.SimpleInjector;
using Tracing = ZentaNor.Client.Common.Infrastructure.Tracing;

namespace ZentaNor.Client.VisioAddIn
{
    [ComVisible(true)]
    public class Ribbon : DocumentApplicationRibbonBase
    {
        /// <summary>
        /// Created on first use and shared by all Ribbon instances; the field carries the same name
        /// as its interface, so `ITraceLogCallDecorator.Value` in the methods below reads this
        /// field.
        /// </summary>
        private static System.Lazy<ITraceLogCallDecorator> ITraceLogCallDecorator = new System.Lazy<ITraceLogCallDecorator>(DefaultFactory.GetDecorator<ITraceLogCallDecorator>);

        /// <summary>
        /// Null until Office calls Load; InvalidateControl dereferences it inside its queued task.
        /// </summary>
        private IRibbonUI ribbon;

        public Ribbon(IOfficeApplication officeApplication,
            ZentaNor.IoC.Interfaces.IInjectionContainer container,
            IRegistrationsComparer registrationsComparer,
            ISimpleInjectorRegistrationFactory simpleInjectorRegistrationsFactory)
            : base(officeApplication, container, registrationsComparer, simpleInjectorRegistrationsFactory)
        {
            // The base constructor has already run, so injectionContainerWrapper from the base is
            // available here; this instance is passed for two of the builder's parameters.
            var visioAddInContainerBuilder = new VisioAddInContainerBuilder(injectionContainerWrapper, registrationsComparer, simpleInjectorRegistrationsFactory, officeApplication, this, this);
            // Registration happens during construction, before any ribbon callback can reach code
            // that resolves from the container.
            visioAddInContainerBuilder.InitializeContainer();
        }

        /// <summary>
        /// Tells the shared base class which host this ribbon belongs to.
        /// </summary>
        protected override AddInApplicationType AddInApplicationType => AddInApplicationType.Visio;

        /// <summary>
        /// Assigned from outside; GetAddIn returns whatever is set here, including null if nothing
        /// has been assigned.
        /// </summary>
        public VisioAddIn AddIn { get; set; }

        /// <summary>
        /// Must be assigned before InvalidateControl runs, because that method calls StartNew on it
        /// without a null check.
        /// </summary>
        public ITaskFactoryHelper TaskFactoryHelper { get; set; }

        #region IRibbonExtensibility Members

        /// <summary>
        /// If the decorator swallows an exception, returnValue is still null when OnExit runs, and
        /// null is what Office receives as the ribbon XML.
        /// </summary>
        public override string GetCustomUI(string RibbonID)
        {
            var returnValue = default(string);
            var decoratedMethodInformation = new CallInformation();
            decoratedMethodInformation.Instance = this;
            // GetCurrentMethod records this method itself, so the decorator can report which
            // ribbon member was called.
            decoratedMethodInformation.Method = System.Reflection.MethodBase.GetCurrentMethod();
            decoratedMethodInformation.MethodArguments = new object[] { RibbonID };
            try {
                ITraceLogCallDecorator.Value.OnEntry(decoratedMethodInformation);

                try
                {
                    // The resource name contains a {0} placeholder, and the base helper is given
                    // the pattern rather than a finished name.
                    var ribbonXmlText = GetCustomRibbonResourceText("ZentaNor.Client.VisioAddIn.Ribbon.{0}.xml");
                    // Traces the raw XML before the native tab labels are rewritten, so the log
                    // shows the text as stored in the resource.
                    Tracing.TracingHelper.WriteIfEnabled(ribbonXmlText);
                    var result = ReplaceNativeTabsVisibilityLabels(ribbonXmlText);
                    returnValue = result;
                }
                catch (Exception ex)
                {
                    // The inner handler only logs and rethrows, so the outer handler and the
                    // decorator still see the same exception.
                    Tracing.TracingHelper.WriteIfEnabled(ex.Message + System.Environment.NewLine + ex.StackTrace);

                    throw;
                }

            }
            catch (Exception exception) {
                // If OnException returns true, the exception is swallowed and execution falls
                // through to OnExit with the default return value.
                bool __exceptionHandledResult = ITraceLogCallDecorator.Value.OnException(
                  decoratedMethodInformation, exception);
                if (!__exceptionHandledResult) {
                    throw;
                }
            }
            ITraceLogCallDecorator.Value.OnExit(decoratedMethodInformation, returnValue);
            return returnValue;
        }

        #endregion IRibbonExtensibility Members

        #region IRibbonCallbacks Members

        /// <summary>
        /// Triggers a save with the "vsd" filter. If RibbonCallWrapperFunc throws and the decorator
        /// swallows the exception, no assignment happens and cancelDefault keeps the value Office
        /// passed in.
        /// </summary>
        public void FileSaveAsVSD(IRibbonControl control, ref bool cancelDefault)
        {
            var decoratedMethodInformation = new CallInformation();
            decoratedMethodInformation.Instance = this;
            decoratedMethodInformation.Method = System.Reflection.MethodBase.GetCurrentMethod();
            // cancelDefault is boxed here at its incoming value, so the argument list the
            // decorator sees does not reflect the assignment made below.
            decoratedMethodInformation.MethodArguments = new object[] { control, cancelDefault };
            try {
                ITraceLogCallDecorator.Value.OnEntry(decoratedMethodInformation);

                // Whatever RibbonCallWrapperFunc returns becomes cancelDefault, which decides
                // whether Office still runs its own command afterwards.
                cancelDefault = RibbonCallWrapperFunc(() => Save(true, saveCopy: false, new DocumentTypeFilterItem
                {
                    Title = Properties.Resources.VsdExtension,
                    Extension = "vsd",
                    SaveAsType = -1
                }));
            }
            catch (Exception exception) {
                bool __exceptionHandledResult = ITraceLogCallDecorator.Value.OnException(
                  decoratedMethodInformation, exception);
                if (!__exceptionHandledResult) {
                    throw;
                }
            }
            // The method returns nothing, so OnExit is always given null as the result.
            var returnValue = default(String);
            ITraceLogCallDecorator.Value.OnExit(decoratedMethodInformation, returnValue);
        }

        /// <summary>
        /// Same flow as FileSaveAsVSD, with the "vsdx" extension and its own resource title.
        /// </summary>
        public void FileSaveAsVSDX(IRibbonControl control, ref bool cancelDefault)
        {
            var decoratedMethodInformation = new CallInformation();
            decoratedMethodInformation.Instance = this;
            decoratedMethodInformation.Method = System.Reflection.MethodBase.GetCurrentMethod();
            decoratedMethodInformation.MethodArguments = new object[] { control, cancelDefault };
            try {
                ITraceLogCallDecorator.Value.OnEntry(decoratedMethodInformation);

                cancelDefault = RibbonCallWrapperFunc(() => Save(true, saveCopy: false, new DocumentTypeFilterItem
                {
                    Title = Properties.Resources.VsdxExtension,
                    Extension = "vsdx",
                    SaveAsType = -1
                }));
            }
            catch (Exception exception) {
                bool __exceptionHandledResult = ITraceLogCallDecorator.Value.OnException(
                  decoratedMethodInformation, exception);
                if (!__exceptionHandledResult) {
                    throw;
                }
            }
            var returnValue = default(String);
            ITraceLogCallDecorator.Value.OnExit(decoratedMethodInformation, returnValue);
        }

        /// <summary>
        /// Same flow as FileSaveAsVSD, with the "vstx" extension.
        /// </summary>
        public void FileSaveAsVSTX(IRibbonControl control, ref bool cancelDefault)
        {
            var decoratedMethodInformation = new CallInformation();
            decoratedMethodInformation.Instance = this;
            decoratedMethodInformation.Method = System.Reflection.MethodBase.GetCurrentMethod();
            decoratedMethodInformation.MethodArguments = new object[] { control, cancelDefault };
            try {
                ITraceLogCallDecorator.Value.OnEntry(decoratedMethodInformation);

                cancelDefault = RibbonCallWrapperFunc(() => Save(true, saveCopy: false, new DocumentTypeFilterItem
                {
                    Title = Properties.Resources.VstxExtension,
                    Extension = "vstx",
                    SaveAsType = -1
                }));
            }
            catch (Exception exception) {
                bool __exceptionHandledResult = ITraceLogCallDecorator.Value.OnException(
                  decoratedMethodInformation, exception);
                if (!__exceptionHandledResult) {
                    throw;
                }
            }
            var returnValue = default(String);
            ITraceLogCallDecorator.Value.OnExit(decoratedMethodInformation, returnValue);
        }

        /// <summary>
        /// Same flow as FileSaveAsVSD, with the "vsdm" extension.
        /// </summary>
        public void FileSaveAsVSDM(IRibbonControl control, ref bool cancelDefault)
        {
            var decoratedMethodInformation = new CallInformation();
            decoratedMethodInformation.Instance = this;
            decoratedMethodInformation.Method = System.Reflection.MethodBase.GetCurrentMethod();
            decoratedMethodInformation.MethodArguments = new object[] { control, cancelDefault };
            try {
                ITraceLogCallDecorator.Value.OnEntry(decoratedMethodInformation);

                cancelDefault = RibbonCallWrapperFunc(() => Save(true, saveCopy: false, new DocumentTypeFilterItem
                {
                    Title = Properties.Resources.VsdmExtesion,
                    Extension = "vsdm",
                    SaveAsType = -1
                }));
            }
            catch (Exception exception) {
                bool __exceptionHandledResult = ITraceLogCallDecorator.Value.OnException(
                  decoratedMethodInformation, exception);
                if (!__exceptionHandledResult) {
                    throw;
                }
            }
            var returnValue = default(String);
            ITraceLogCallDecorator.Value.OnExit(decoratedMethodInformation, returnValue);
        }

        /// <summary>
        /// Uses the "pdf" extension with SaveAsType 1, while the four native formats above pass -1.
        /// </summary>
        public void FileSaveAsPdfOrXps(IRibbonControl control, ref bool cancelDefault)
        {
            var decoratedMethodInformation = new CallInformation();
            decoratedMethodInformation.Instance = this;
            decoratedMethodInformation.Method = System.Reflection.MethodBase.GetCurrentMethod();
            decoratedMethodInformation.MethodArguments = new object[] { control, cancelDefault };
            try {
                ITraceLogCallDecorator.Value.OnEntry(decoratedMethodInformation);

                cancelDefault = RibbonCallWrapperFunc(() => Save(true, saveCopy: false, new DocumentTypeFilterItem
                {
                    Title = ZentaNor.Client.VisioAddIn.Properties.Resources.VsdmExtesion,
                    Extension = "pdf",
                    SaveAsType = 1
                }));
            }
            catch (Exception exception) {
                bool __exceptionHandledResult = ITraceLogCallDecorator.Value.OnException(
                  decoratedMethodInformation, exception);
                if (!__exceptionHandledResult) {
                    throw;
                }
            }
            var returnValue = default(object);
            ITraceLogCallDecorator.Value.OnExit(decoratedMethodInformation, returnValue);
        }

        /// <summary>
        /// Does nothing except clear cancelDefault, so Office goes on to run its own built-in
        /// command for this control.
        /// </summary>
        public override void SendFileAsAttachmentCommand(IRibbonControl control, ref bool cancelDefault)
        {
            var decoratedMethodInformation = new CallInformation();
            decoratedMethodInformation.Instance = this;
            decoratedMethodInformation.Method = System.Reflection.MethodBase.GetCurrentMethod();
            decoratedMethodInformation.MethodArguments = new object[] { control, cancelDefault };
            try {
                ITraceLogCallDecorator.Value.OnEntry(decoratedMethodInformation);

                // The value is set before any work that could throw, so a swallowed exception
                // cannot leave it unset.
                cancelDefault = false;
            }
            catch (Exception exception) {
                bool __exceptionHandledResult = ITraceLogCallDecorator.Value.OnException(
                  decoratedMethodInformation, exception);
                if (!__exceptionHandledResult) {
                    throw;
                }
            }
            var returnValue = default(object);
            ITraceLogCallDecorator.Value.OnExit(decoratedMethodInformation, returnValue);
        }

        #endregion IRibbonCallbacks Members

        #region Helpers

        /// <summary>
        /// Office calls this once the ribbon is loaded; InvalidateControl depends on the reference
        /// stored here.
        /// </summary>
        protected override void Load(IRibbonUI ribbonUI)
        {
            var decoratedMethodInformation = new CallInformation();
            decoratedMethodInformation.Instance = this;
            decoratedMethodInformation.Method = System.Reflection.MethodBase.GetCurrentMethod();
            decoratedMethodInformation.MethodArguments = new object[] { ribbonUI };
            try {
                ITraceLogCallDecorator.Value.OnEntry(decoratedMethodInformation);

                this.ribbon = ribbonUI;
            }
            catch (Exception exception) {
                bool __exceptionHandledResult = ITraceLogCallDecorator.Value.OnException(
                  decoratedMethodInformation, exception);
                if (!__exceptionHandledResult) {
                    throw;
                }
            }
            var returnValue = default(object);
            ITraceLogCallDecorator.Value.OnExit(decoratedMethodInformation, returnValue);
        }

        /// <summary>
        /// Returns as soon as the task is handed to TaskFactoryHelper, so the control may not be
        /// refreshed yet when this method exits.
        /// </summary>
        protected override void InvalidateControl(string id)
        {
            var decoratedMethodInformation = new CallInformation();
            decoratedMethodInformation.Instance = this;
            decoratedMethodInformation.Method = System.Reflection.MethodBase.GetCurrentMethod();
            decoratedMethodInformation.MethodArguments = new object[] { id };
            try {
                ITraceLogCallDecorator.Value.OnEntry(decoratedMethodInformation);

                // The lambda captures id and reads this.ribbon when the task runs, not when it is
                // queued; the COM call is wrapped in ComRetryLaterInterceptionBehavior.Retry.
                TaskFactoryHelper.StartNew(() => ComRetryLaterInterceptionBehavior.Retry(() => this.ribbon.InvalidateControl(id)));
            }
            catch (Exception exception) {
                bool __exceptionHandledResult = ITraceLogCallDecorator.Value.OnException(
                  decoratedMethodInformation, exception);
                if (!__exceptionHandledResult) {
                    throw;
                }
            }
            var returnValue = default(object);
            ITraceLogCallDecorator.Value.OnExit(decoratedMethodInformation, returnValue);
        }

        /// <summary>
        /// Hands the shared base class the add-in object held in the AddIn property.
        /// </summary>
        protected override DocumentApplicationAddInBase GetAddIn()
        {
            var returnValue = default(DocumentApplicationAddInBase);
            var decoratedMethodInformation = new CallInformation();
            decoratedMethodInformation.Instance = this;
            decoratedMethodInformation.Method = System.Reflection.MethodBase.GetCurrentMethod();
            decoratedMethodInformation.MethodArguments = new object[] {  };
            try {
                ITraceLogCallDecorator.Value.OnEntry(decoratedMethodInformation);

                returnValue = AddIn;
            }
            catch (Exception exception) {
                bool __exceptionHandledResult = ITraceLogCallDecorator.Value.OnException(
                  decoratedMethodInformation, exception);
                if (!__exceptionHandledResult) {
                    throw;
                }
            }
            ITraceLogCallDecorator.Value.OnExit(decoratedMethodInformation, returnValue);
            return returnValue;
        }

        /// <summary>
        /// Gives the base class the host application's CommandBars, the same collection
        /// VisioInterceptKeys uses to check and execute commands.
        /// </summary>
        protected override Microsoft.Office.Core.CommandBars GetAddInCommandBars()
        {
            var returnValue = default(Microsoft.Office.Core.CommandBars);
            var decoratedMethodInformation = new CallInformation();
            decoratedMethodInformation.Instance = this;
            decoratedMethodInformation.Method = System.Reflection.MethodBase.GetCurrentMethod();
            decoratedMethodInformation.MethodArguments = new object[] {  };
            try {
                ITraceLogCallDecorator.Value.OnEntry(decoratedMethodInformation);

                returnValue = Globals.ThisAddIn.Application.CommandBars;
            }
            catch (Exception exception) {
                bool __exceptionHandledResult = ITraceLogCallDecorator.Value.OnException(
                  decoratedMethodInformation, exception);
                if (!__exceptionHandledResult) {
                    throw;
                }
            }
            ITraceLogCallDecorator.Value.OnExit(decoratedMethodInformation, returnValue);
            return returnValue;
        }

        #endregion Helpers
    }
}
