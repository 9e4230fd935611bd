/*
 * Shows a dialog for editing the profile attributes of one document, either synchronously through
 * Show, which returns the result, or on a background task through ShowAsync, which reports through
 * EditProfileResultEvent. Both entry points log the call with a lazily created journal decorator
 * and then run ShowEditProfileDialog2. That method authenticates, loads the document info, builds
 * attribute view models and shows the dialog. Every outcome goes through RaiseEditProfileResult,
 * which either raises the event or fills the shared result field that Show and CheckResult hand
 * back. Each run replaces that field, so a later call overwrites what an earlier one stored.
 */
using System;
using System.Reflection;
using DecoratorAddin.Decorators;
using ZentaNor.Client.COM;
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Client.COM.Models;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Extensibility.Helpers;
using ZentaNor.Client.Presentation.Helpers;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.ViewModels;
using ZentaNor.Client.Presentation.ViewModels.Profiling;
using ZentaNor.Client.Presentation.Views;
using ZentaNor.Decorators.Contract;
using ZentaNor.Decorators.Contract.DecoratorFactories;
using ZentaNor.IoC.Interfaces;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models;

namespace ZentaNor.Client.Extensibility
{
    /// <summary>
    /// Edit profile dialog - proxy v2
    /// </summary>
    public class EditProfileDialogProxy2 : Common.Contracts.AutorizationContextBase, IEditProfileDialogProxy2
    {
        private readonly IExtensibilityDialogFactory dialogFactory;
        private readonly ITaskFactoryHelper taskFactoryHelper;
        private readonly AsyncEventHelper asyncEventHelper;
        private readonly IExceptionLogger exceptionLogger;
        private readonly ViewModelFactory viewModelFactory;
        private readonly IInjectionContainer container;
        private readonly IZentaNorAdapter zentaNorAdapter;
        private readonly IPromptIfEmptyHelper promptIfEmptyHelper;
        /// <summary>
        /// Outcome of the most recent run, recreated at the start of ShowEditProfileDialog2. It is
        /// filled only when events are not raised, so after ShowAsync with raiseEvent true it stays
        /// an uninitialized result object.
        /// </summary>
        private IEditProfileResult2 result;

        /// <summary>
        /// Edit profile dialog - proxy v2
        /// </summary>
        public EditProfileDialogProxy2(IExtensibilityDialogFactory dialogFactory,
                                       ITaskFactoryHelper taskFactoryHelper,
                                       AsyncEventHelper asyncEventHelper,
                                       IExceptionLogger exceptionLogger,
                                       ViewModelFactory viewModelFactory,
                                       IInjectionContainer container,
                                       IZentaNorAdapter zentaNorAdapter,
                                       IPromptIfEmptyHelper promptIfEmptyHelper,
                                       IOfflineModeManager offlineModeManager,
                                       IEchoingServiceAdapter echoingServiceAdapter)
            : base(offlineModeManager)
        {
            this.dialogFactory = dialogFactory;
            this.taskFactoryHelper = taskFactoryHelper;
            this.asyncEventHelper = asyncEventHelper;
            this.exceptionLogger = exceptionLogger;
            this.viewModelFactory = viewModelFactory;
            this.container = container;
            this.zentaNorAdapter = zentaNorAdapter;
            this.promptIfEmptyHelper = promptIfEmptyHelper;
        }

        /// <summary>
        /// Fire when the ND dialog is closed
        /// </summary>
        public event EditProfileEventHandler2 EditProfileResultEvent;

        /// <summary>
        /// Returns an object representing the result of the dialog.
        /// The object is null until ShowAsync is executed at least once.
        /// </summary>
        public IEditProfileResult2 CheckResult()
        {
            // Show also sets this field, not only ShowAsync.
            return this.result;
        }

        /// <summary>
        /// Show the profile dialog box to the user to edit the attributes of an arbitrary document
        /// Async version
        /// </summary>
        [JournalMethod]
        public void ShowAsync([JournalParameter(Name = "doc id")] string docID, [JournalParameter(Name = "parent window")] IntPtr? parentWindowHandle = null, bool raiseEvent = true)
        {
            // Records the call and its arguments before any work starts, so the entry is journaled
            // even if the background task later fails.
            this.IExtensibilityJournalDecorator.Value.OnEntry(new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { docID, parentWindowHandle, raiseEvent }
            });
            // Exceptions from the background run are logged and turned into an Error outcome for
            // docID. The caller then learns of the failure through the event, or through the
            // result when raiseEvent is false, instead of through the exception.
            this.taskFactoryHelper.StartNew(() => this.ShowEditProfileDialog2(docID, parentWindowHandle, raiseEvent),
                                            ex =>
                                            {
                                                this.exceptionLogger.Log(ex, true, false);
                                                this.RaiseEditProfileResult(ExtensibilityResult.Error, docID, raiseEvent);
                                            });
        }

        /// <summary>
        /// Show the profile dialog box to the user to edit the attributes of an arbitrary document
        /// </summary>
        [JournalMethod]
        public IEditProfileResult2 Show([JournalParameter(Name = "doc id")] string docID, [JournalParameter(Name = "parent window")] IntPtr? parentWindowHandle = null)
        {
            this.IExtensibilityJournalDecorator.Value.OnEntry(new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { docID, parentWindowHandle }
            });
            // Passes raiseEvent false so every outcome is written into this.result instead of
            // raised, which lets the method return it directly.
            this.ShowEditProfileDialog2(docID, parentWindowHandle, false);
            return this.result;
        }

        /// <summary>
        /// Shows the edit profile dialog
        /// </summary>
        private void ShowEditProfileDialog2(string docID, IntPtr? parentWindowHandle, bool raiseEvent)
        {
            // A fresh result object for each run, so values from a previous call cannot leak into
            // this one.
            this.result = new EditProfileResult2();
            // The callback receives the operation result to report. When authentication returns
            // false, nothing else in this method runs.
            if (this.TryAuthenticate(operationResult =>
            {
                this.RaiseEditProfileResult(operationResult, docID, raiseEvent);
            }, autoLogin: true))
            {
                // A null or empty id is reported as Error, and this check comes only after
                // authentication has succeeded.
                if (String.IsNullOrEmpty(docID))
                {
                    this.RaiseEditProfileResult(ExtensibilityResult.Error, docID, raiseEvent);
                    return;
                }

                // The dialog view model is resolved from the container anew for each run.
                var dialogData = this.container.Resolve<DocumentProfileWarningDialogViewModel>();
                var documentInfoResult = this.zentaNorAdapter.GetDocumentInfo(
                    docID, null, false, null, false, true,
                    OptionalAttributesHolder.ValidateProfileAttributes, false, false).ToResult();

                // Marks which attributes are treated as required, using the cabinet and the admin
                // permission. This runs before the view models are created from those attributes.
                this.promptIfEmptyHelper.UpdateTreatAsRequired(documentInfoResult.ProfileAttributes, documentInfoResult.CabinetId, documentInfoResult.HasAdminPermision, false);
                // The same closed-attributes flag goes into every attribute view model and into
                // the dialog's Initialize call.
                var allowClosedAttributes = LocationMetadataLoadingHelper.CheckFilingToClosedAttributesAllowed(documentInfoResult.CabinetId, this.zentaNorAdapter);

              
                var attributes = documentInfoResult.ProfileAttributes.
                    ConvertAll(attribute => this.viewModelFactory.CreateProfileAttributeViewModel(attribute,
                    false, true, true, allowClosedAttributes));

                // Links are resolved before the dynamic states are recalculated, and both run
                // before Initialize, so the dialog receives the attributes already linked and with
                // updated states.
                ProfileAttributesHelper.ResolveLinkedAttributes(attributes);
                ProfileAttributesHelper.RecalculateDynamicAttributesStates(attributes);
                dialogData.Initialize(documentInfoResult, attributes, allowClosedAttributes);
                
                // A null dialog result falls back to false through NullCheck and is reported as
                // Canceled. Only an explicit true gives Success.
                if (this.dialogFactory.ShowDialog<DocumentProfileWarningDialog>(parentWindowHandle, dialogData)
                    .NullCheck(i => i.Value, false))
                {
                    this.RaiseEditProfileResult(ExtensibilityResult.Success, docID, raiseEvent);
                }
                else
                {
                    this.RaiseEditProfileResult(ExtensibilityResult.Canceled, docID, raiseEvent);
                }
            }
        }

        /// <summary>
        /// Single exit for every outcome: it either raises the event or writes into this.result,
        /// never both.
        /// </summary>
        private void RaiseEditProfileResult(ExtensibilityResult extensibilityResult, string documetnId, bool raiseEvent)
        {
            if (raiseEvent)
            {
                var editProfileEvent = new EditProfileEventArg2(extensibilityResult, documetnId);
                // Traces the event and its argument before it is raised.
                TraceHelper.TraceEvent(this.EditProfileResultEvent, typeof(EditProfileEventArg2), editProfileEvent);
                // The handler check and the invocation are both deferred to the async helper, and
                // the same argument object is passed to the handlers.
                this.asyncEventHelper.RaiseAsyncEvent(() => this.EditProfileResultEvent != null,
                                                      () => this.EditProfileResultEvent(this, editProfileEvent));
            }
            else
            {
                // Writes into the result object created at the start of this run, which Show then
                // returns.
                this.result.InitializeResult(extensibilityResult, documetnId);
            }
        }

        /// <summary>
        /// Overrides the AuthorizationContextBase
        /// </summary>
        void IEditProfileDialogProxy2.SetAuthorizationContext(IAuthorizationContext context)
        {
            // Explicit interface implementation that exposes the base class's
            // SetAuthorizationContext through IEditProfileDialogProxy2.
            base.SetAuthorizationContext(context);
        }

        /// <summary>
        /// Obtained from the static decorator factory on the first call to Show or ShowAsync, then
        /// reused for the lifetime of this instance.
        /// </summary>
        private readonly Lazy<IExtensibilityJournalDecorator> IExtensibilityJournalDecorator =
            new Lazy<IExtensibilityJournalDecorator>(DecoratorFactories.ExtensibilityFactory.GetDecorator<IExtensibilityJournalDecorator>);
    }
}
