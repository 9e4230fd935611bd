/*
 * Shows the upload container selection dialog on a background task and reports the outcome two
 * ways: through an event and through a stored result object that callers can poll.
 * ShowUploadDocumentDialog journals the call, resets the stored result, then authenticates. It
 * opens the dialog with the file path and any email data read from the file. PopulateResult
 * records OK, Cancel, an authentication failure or an exception. CheckUploadDocumentDialogResult
 * returns the object for the latest call, even before the task has initialized it.
 */
using System;
using ZentaNor.Client.COM;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.COM.Models;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.COM.Helpers;
using System.Reflection;
using DecoratorAddin.Decorators;
using ZentaNor.IoC.Interfaces;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Extensibility.Helpers;
using ZentaNor.Client.Presentation.ViewModels;
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Client.Presentation.Views;
using ZentaNor.Decorators.Contract.DecoratorFactories;
using ZentaNor.Decorators.Contract;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.EmailData.Contracts;

namespace ZentaNor.Client.Extensibility
{
	public class UploadDocumentDialogProxy : Common.Contracts.AutorizationContextBase, IUploadDocumentDialogProxy
	{
		#region "Lazy"
		/// <summary>
		/// Created on first use and shared by all instances.
		/// </summary>
		private readonly static Lazy<IExtensibilityJournalDecorator>
			IExtensibilityJournalDecorator =
			   new Lazy<IExtensibilityJournalDecorator>(ExtensibilityFactory.GetDecorator<IExtensibilityJournalDecorator>);
		#endregion "Lazy"

		public event UploadDocumentDialogResultEventHandler UploadDocumentDialogResultEvent;

		private readonly ITaskFactoryHelper taskFactoryHelper;
		private readonly AsyncEventHelper asyncEventHelper;
		private readonly IInjectionContainer injectionContainer;
		private readonly IExceptionLogger exceptionLogger;
		private readonly IExtensibilityDialogFactory dialogFactory;
		private readonly IEmailDataReader emailDataReader;
		/// <summary>
		/// Replaced on each call; PopulateResult writes into whatever object this field holds when
		/// it runs.
		/// </summary>
		private IUploadDocumentDialogResult operationResult;

		public UploadDocumentDialogProxy(AsyncEventHelper asyncEventHelper,
			ITaskFactoryHelper taskFactoryHelper,
			IInjectionContainer injectionContainer,
			IExceptionLogger exceptionLogger,
			IExtensibilityDialogFactory dialogFactory,
		    IOfflineModeManager offlineModeManager,
		    IEmailDataReader emailDataReader) : base(offlineModeManager)
		{
			this.asyncEventHelper = asyncEventHelper;
			this.taskFactoryHelper = taskFactoryHelper;
			this.injectionContainer = injectionContainer;
			this.exceptionLogger = exceptionLogger;
			this.dialogFactory = dialogFactory;
			this.emailDataReader = emailDataReader;
		}

		[JournalMethod]
		public void ShowUploadDocumentDialog([JournalParameter(Name = "file")] string filePath, [JournalParameter(Name = "parent window")] IntPtr? parentWindowHandle = null, bool raiseEvent = true)
		{
			CallInformation callInformation = new CallInformation();
			callInformation.Instance = this;
			callInformation.Method = MethodBase.GetCurrentMethod();
			callInformation.MethodArguments = new object[] { filePath, parentWindowHandle, raiseEvent };
			IExtensibilityJournalDecorator.Value.OnEntry(callInformation);

			// Reset before the task starts so polling never returns the previous call's result
			// once this call has begun.
			operationResult = new UploadDocumentDialogResult();

			taskFactoryHelper.StartNew(() =>
			{
				// The lambda parameter hides the field; on authentication failure the result
				// TryAuthenticate passes in is reported with no document, and the task ends.
				if (!TryAuthenticate(operationResult =>
				{
					PopulateResult(operationResult, null, raiseEvent);
				}, parentWindowHandle: parentWindowHandle))
				{
					return;
				}

				var dialog = injectionContainer.Resolve<UploadFileContainerSelectionDialogViewModel>();

				dialog.Initialize(filePath, emailDataReader.ReadEmailDataSafe(filePath, ex => exceptionLogger.Log(ex, true)));

				// The nullable dialog outcome is reduced to a bool with false as the fallback, so
				// only true reports OK.
				var dialogResult = dialogFactory.ShowDialog<ContainerSelectionDialog>(parentWindowHandle,
						dialog)
					.NullCheck(i => i.Value, false);

				if (dialogResult)
				{
					ExtensibilityResult customResult = ExtensibilityResult.OK;
					// The document info is null when no document was created; otherwise it gets an
					// empty string and the created document's version label.
					PopulateResult(customResult, dialog.CreatedDocument?.ToExtensibilityDocumentInfo3(String.Empty, dialog.CreatedDocument.VersionLabel), raiseEvent);
				}
				else
					PopulateResult(ExtensibilityResult.Cancel, null, raiseEvent);
			}, ex =>
			{
				// Task failures are logged and reported as Exception with no document.
				exceptionLogger.Log(ex, true);
				PopulateResult(ExtensibilityResult.Exception, null, raiseEvent);
			});
		}

		public IUploadDocumentDialogResult CheckUploadDocumentDialogResult()
		{
			return operationResult;
		}

		/// <summary>
		/// Raises the event only when raiseEvent is set, but always initializes the stored result,
		/// so polling callers see the outcome either way.
		/// </summary>
		private void PopulateResult(ExtensibilityResult result, global::ZentaNor.Client.COM.Interfaces.IDocumentInfo3 documentInfo3, bool raiseEvent = true)
		{
			if (raiseEvent)
			{
				// Copied to a local so the null check and the call inside RaiseAsyncEvent see the
				// same subscribers.
				var handler = UploadDocumentDialogResultEvent;
				var args = new UploadDocumentDialogResultEventArg(result, documentInfo3);

				TraceHelper.TraceEvent(handler, typeof(UploadDocumentDialogResultEventArg), args);

				asyncEventHelper.RaiseAsyncEvent(() => handler != null, () => handler(this, args));
			}

			operationResult?.NullCheck(i => i.InitializeResult(result, documentInfo3));
		}

		void IUploadDocumentDialogProxy.SetAuthorizationContext(IAuthorizationContext context)
		{
			base.SetAuthorizationContext(context);
		}
	}
}
