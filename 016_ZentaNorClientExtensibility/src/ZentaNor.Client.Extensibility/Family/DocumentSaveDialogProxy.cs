/*
 * A save-as proxy that trace-logs every public member, journals SaveAs, shows a save dialog
 * through the base class's ShowDialogAsync, and exposes the outcome through SaveAsResultEvent and
 * CheckResult. SaveAs replaces the saveResult field, then gives ShowDialogAsync two callbacks. One
 * configures the save command with a PopulateApiSaveResultData bundle and the current handlers,
 * and the other writes an error result. Both events use custom accessors that update their backing
 * delegate with a lock-free compare-and-swap loop wrapped in trace logging. Each member follows
 * the same OnEntry/OnException/OnExit pattern, where OnException's return value decides whether
 * the exception is rethrown or swallowed.
 */
using System;
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Client.COM.Models;
using ZentaNor.Client.Common;
using ZentaNor.Client.Common.AfterSaveCommands;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Common.Contracts.AfterSaveCommands;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Extensibility.Helpers;
using ZentaNor.IoC.Interfaces;
using System.Reflection;
using ZentaNor.Decorators.Contract;
using DecoratorAddin.Decorators;

namespace ZentaNor.Client.Extensibility
{
	public class DocumentSaveDialogProxy : DocumentSaveDialogProxyBase, IDocumentSaveDialogProxy
	{
		/// <summary>
		/// Replaced by every SaveAs call and read by CheckResult. It is null until the first
		/// SaveAs.
		/// </summary>
		private ISaveResult saveResult;
		/// <summary>
		/// Backing delegate for SaveAsResultEvent. It is only changed through the Interlocked loops
		/// below.
		/// </summary>
		private SaveResultEventHandler saveAsResultEventHandler;
		/// <summary>
		/// Backing delegate for SaveTargetSelectedEvent. It is only used by SaveAs when custom
		/// save-target logic is requested.
		/// </summary>
		private SaveTargetSelectedEventHandler saveTargetSelectedEventHandler;

		public DocumentSaveDialogProxy(
			IInjectionContainer container, 
			IExceptionLogger exceptionLogger,
			IEchoingServiceAdapter echoingServiceAdapter, 
			IExtensibilityDialogFactory dialogFactory,
			AsyncEventHelper asyncEventHelper, 
			ITaskFactoryHelper taskFactoryHelper, 
			IZentaNorAdapter documentsAdapter,
			CommandExecutorHelper commandExecutorHelper, 
			IOfflineModeManager offlineModeManager,
			IFileNameValidator fileNameValidator,
			IPlatformConnectionStateProvider platformConnectionStateProvider) 
			: base(container, exceptionLogger, echoingServiceAdapter, dialogFactory, asyncEventHelper, taskFactoryHelper, documentsAdapter, commandExecutorHelper, offlineModeManager, fileNameValidator, platformConnectionStateProvider)
		{
		}

		#region Public Events

		public event SaveResultEventHandler SaveAsResultEvent
		{
			add
			{
				var journalParameters = new CallInformation()
				{
					Instance = this,
					Method = MethodBase.GetCurrentMethod(),
					MethodArguments = new object[]
					{
						value
					}
				};
				try
                {
					// OnEntry sits inside the try, so an exception from logging also goes to
					// OnException.
					this.IExtensibilityTraceLogCallDecorator.Value.OnEntry(journalParameters);
					// Snapshots the field, then retries until no other thread changed it in
					// between.
					SaveResultEventHandler handler = saveAsResultEventHandler;
					SaveResultEventHandler comparand;
					do
					{
						comparand = handler;
						// Delegate.Combine with a null comparand simply returns value, so the
						// first subscriber becomes the whole invocation list.
						SaveResultEventHandler combinedHandler = (SaveResultEventHandler)Delegate.Combine(comparand, value);
						// Writes combinedHandler only if the field still equals comparand, and
						// returns the value actually found. If another thread added B after this
						// thread read A, the returned A+B differs from A, so the loop rebuilds
						// A+B+value and retries.
						handler = System.Threading.Interlocked.CompareExchange(ref saveAsResultEventHandler, combinedHandler, comparand);
					}
					while ((object)handler != comparand);
				}
				catch (Exception ex)
                {
					if (!this.IExtensibilityTraceLogCallDecorator.Value.OnException(journalParameters, ex))
						throw;
                }
				// Reached both after success and after OnException swallowed an exception, so exit
				// is logged in both cases.
				this.IExtensibilityTraceLogCallDecorator.Value.OnExit(journalParameters, null);
			}
			remove
			{
				var journalParameters = new CallInformation()
				{
					Instance = this,
					Method = MethodBase.GetCurrentMethod(),
					MethodArguments = new object[]
					{
						value
					}
				};
				try
				{
					this.IExtensibilityTraceLogCallDecorator.Value.OnEntry(journalParameters);
					SaveResultEventHandler handler = saveAsResultEventHandler;
					SaveResultEventHandler saveResultEventHandler;
					do
					{
						saveResultEventHandler = handler;
						// Delegate.Remove drops the last occurrence of value. If value was never
						// subscribed, the list comes back unchanged and the exchange still
						// succeeds.
						SaveResultEventHandler remainingHandler = (SaveResultEventHandler)Delegate.Remove(saveResultEventHandler, value);
						handler = System.Threading.Interlocked.CompareExchange(ref saveAsResultEventHandler, remainingHandler, saveResultEventHandler);
					}
					while ((object)handler != saveResultEventHandler);
				}
				catch (Exception ex)
				{
					if (!this.IExtensibilityTraceLogCallDecorator.Value.OnException(journalParameters, ex))
						throw;
				}
				this.IExtensibilityTraceLogCallDecorator.Value.OnExit(journalParameters, null);
			}
		}

		/// <summary>
		/// Uses the same compare-and-swap pattern as SaveAsResultEvent. Its handler is only
		/// consulted when SaveAs asks for custom save-target logic.
		/// </summary>
		public event SaveTargetSelectedEventHandler SaveTargetSelectedEvent
		{
			add
			{
				var journalParameters = new CallInformation()
				{
					Instance = this,
					Method = MethodBase.GetCurrentMethod(),
					MethodArguments = new object[]
					{
						value
					}
				};
				try
				{
					this.IExtensibilityTraceLogCallDecorator.Value.OnEntry(journalParameters);
					SaveTargetSelectedEventHandler handler = saveTargetSelectedEventHandler;
					SaveTargetSelectedEventHandler comparand;
					do
					{
						comparand = handler;
						SaveTargetSelectedEventHandler combinedHandler = (SaveTargetSelectedEventHandler)Delegate.Combine(comparand, value);
						handler = System.Threading.Interlocked.CompareExchange(ref saveTargetSelectedEventHandler, combinedHandler, comparand);
					}
					while ((object)handler != comparand);
				}
				catch (Exception ex)
				{
					if (!this.IExtensibilityTraceLogCallDecorator.Value.OnException(journalParameters, ex))
						throw;
				}
				this.IExtensibilityTraceLogCallDecorator.Value.OnExit(journalParameters, null);
			}
			remove
			{
				var journalParameters = new CallInformation()
				{
					Instance = this,
					Method = MethodBase.GetCurrentMethod(),
					MethodArguments = new object[]
					{
						value
					}
				};
				try
				{
					this.IExtensibilityTraceLogCallDecorator.Value.OnEntry(journalParameters);
					SaveTargetSelectedEventHandler handler = saveTargetSelectedEventHandler;
					SaveTargetSelectedEventHandler previousHandler;
					do
					{
						previousHandler = handler;
						SaveTargetSelectedEventHandler remainingHandler = (SaveTargetSelectedEventHandler)Delegate.Remove(previousHandler, value);
						handler = System.Threading.Interlocked.CompareExchange(ref saveTargetSelectedEventHandler, remainingHandler, previousHandler);
					}
					while ((object)handler != previousHandler);
				}
				catch (Exception ex)
				{
					if (!this.IExtensibilityTraceLogCallDecorator.Value.OnException(journalParameters, ex))
						throw;
				}
				this.IExtensibilityTraceLogCallDecorator.Value.OnExit(journalParameters, null);
			}
		}

		#endregion

		#region Public Methods

		[JournalMethod]
		public void SaveAs([JournalParameter(Name = "file")] string fullFilePath,
			[JournalParameter(Name = "file types")] string supportedExtensions,
			string selectedExtension,
			[JournalParameter(Name = "navigation path")] string initialNavigationPath = null,
			[JournalParameter(Name = "cabinet")] string cabinetId = null,
			IProfileAttributesCollection attributes = null,
			string documentName = null,
			bool checkin = false,
			bool makeOfficial = true,
			string descr = "",
			[JournalParameter(Name = "parent window")] IntPtr? parentWindowHandle = null,
			bool useCustomSaveTargetSelectedLogic = false,
			bool showBrowseLocal = false,
			bool raiseEvent = true)
		{
			var journalParameters = new CallInformation()
			{
				Instance = this,
				Method = MethodBase.GetCurrentMethod(),
				MethodArguments = new object[]
				{
					fullFilePath,
					supportedExtensions,
					selectedExtension,
					initialNavigationPath,
					cabinetId,
					attributes,
					documentName,
					checkin,
					makeOfficial,
					descr,
					parentWindowHandle,
					useCustomSaveTargetSelectedLogic,
					showBrowseLocal,
					raiseEvent
				}
			};
			try
            {
				this.IExtensibilityTraceLogCallDecorator.Value.OnEntry(journalParameters);
				// Both the trace log and the journal record entry, but only the trace log gets
				// exception and exit calls.
				this.IExtensibilityJournalDecorator.Value.OnEntry(journalParameters);
				// Created before the dialog so CheckResult reflects this call from the moment
				// SaveAs starts it.
				saveResult = new SaveResult();

				// The base class invokes the first callback with the save command, the chosen
				// navigation path and the save model, and invokes the second with a failure
				// result.
				ShowDialogAsync(fullFilePath, supportedExtensions, selectedExtension, (saveCommand, navigationPath, saveModel) =>
				{
					// The handler fields are read when the callback runs, not when SaveAs was
					// called, so subscribers added while the dialog is open are included.
					var proxyData = new PopulateApiSaveResultData
					{
						EventSender = this,
						SaveCallBack = saveAsResultEventHandler,
						OriginalFileName = fullFilePath,
						RaiseEvent = raiseEvent,
						SaveDocumentResult = saveResult
					};
					// The save-target handler is passed only when useCustomSaveTargetSelectedLogic
					// is true. Otherwise null goes in its place.
					return SaveOperationHelper.ConfigureSaveCommand(DocumentsAdapter, saveCommand, proxyData, checkin, useCustomSaveTargetSelectedLogic ? saveTargetSelectedEventHandler : null, this, navigationPath);
				}, extensibilityResult => { SaveOperationHelper.PopulateSaveErrorResult(this, AsyncEventHelper, saveAsResultEventHandler, saveResult, extensibilityResult, fullFilePath, raiseEvent); },
				initialNavigationPath, cabinetId, attributes, documentName, makeOfficial, false, descr, parentWindowHandle: parentWindowHandle, showBrowseLocal: showBrowseLocal, raiseEvent: raiseEvent);
			}
			catch (Exception ex)
            {
				if (!this.IExtensibilityTraceLogCallDecorator.Value.OnException(journalParameters, ex))
					throw;
			}
			this.IExtensibilityTraceLogCallDecorator.Value.OnExit(journalParameters, null);
		}

		/// <summary>
		/// May return null before the first SaveAs, or a result that the dialog flow is still
		/// filling.
		/// </summary>
		public ISaveResult CheckResult()
		{
			ISaveResult result = default;
			var journalParameters = new CallInformation()
			{
				Instance = this,
				Method = MethodBase.GetCurrentMethod(),
				MethodArguments = new object[0]
			};
			try
			{
				this.IExtensibilityTraceLogCallDecorator.Value.OnEntry(journalParameters);
				result = saveResult;
			}
			catch (Exception ex)
			{
				if (!this.IExtensibilityTraceLogCallDecorator.Value.OnException(journalParameters, ex))
					throw;
			}
			// If OnException swallowed an exception, the default null is logged and returned.
			this.IExtensibilityTraceLogCallDecorator.Value.OnExit(journalParameters, result);
			return result;
		}

		/// <summary>
		/// Explicit interface member that forwards to the base SetAuthorizationContext inside the
		/// usual trace logging.
		/// </summary>
		void IDocumentSaveDialogProxy.SetAuthorizationContext(IAuthorizationContext context)
		{
			var journalParameters = new CallInformation()
			{
				Instance = this,
				Method = MethodBase.GetCurrentMethod(),
				MethodArguments = new object[]
				{
					context
				}
			};
			try
			{
				this.IExtensibilityTraceLogCallDecorator.Value.OnEntry(journalParameters);
				SetAuthorizationContext(context);
			}
			catch (Exception ex)
			{
				if (!this.IExtensibilityTraceLogCallDecorator.Value.OnException(journalParameters, ex))
					throw;
			}
			this.IExtensibilityTraceLogCallDecorator.Value.OnExit(journalParameters, null);
		}

		#endregion

		/// <summary>
		/// Both decorators are fetched from the factory on first use, not at construction.
		/// </summary>
		private Lazy<IExtensibilityJournalDecorator> IExtensibilityJournalDecorator = new Lazy<IExtensibilityJournalDecorator>(() => DecoratorFactories.ExtensibilityFactory.GetDecorator<IExtensibilityJournalDecorator>());
		private Lazy<IExtensibilityTraceLogCallDecorator> IExtensibilityTraceLogCallDecorator = new Lazy<IExtensibilityTraceLogCallDecorator>(() => DecoratorFactories.ExtensibilityFactory.GetDecorator<IExtensibilityTraceLogCallDecorator>());
	}
}
