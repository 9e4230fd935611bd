/*
 * Validates a document's profile attributes, either synchronously through Validate or on a
 * background task through ValidateAsync, which reports through an event. Both journal the call,
 * replace the stored result that CheckResult returns, authenticate, and then run
 * ExecuteValidateProfile. That method fetches document info, builds attribute view models,
 * resolves linked and dynamic attributes, and flags required or prompt-if-empty attributes left
 * blank. An authentication failure, an empty id or a caught exception yields InternalError. The
 * result is an integer built from ValidationProfileResult flags, so Required and PromptIfEmpty can
 * both be set.
 */
using System;
using System.Reflection;
using DecoratorAddin.Decorators;
using ZentaNor.Client.COM;
using ZentaNor.Client.COM.Enums;
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Client.COM.Models;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Extensibility.Helpers;
using ZentaNor.Client.Presentation.Helpers;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.ViewModels;
using ZentaNor.Decorators.Contract;
using ZentaNor.Decorators.Contract.DecoratorFactories;
using ZentaNor.Rest.Contracts.Models;
using DocumentInfo = ZentaNor.Client.Common.Contracts.Models.DocumentInfo;

namespace ZentaNor.Client.Extensibility
{
	public class ValidateProfileProxy : Common.Contracts.AutorizationContextBase, IValidateProfileProxy
	{
		#region "Lazy"
		private readonly static Lazy<IExtensibilityJournalDecorator>
			IExtensibilityJournalDecorator =
			   new Lazy<IExtensibilityJournalDecorator>(ExtensibilityFactory.GetDecorator<IExtensibilityJournalDecorator>);
		#endregion "Lazy"

		public event ValidateProfileEventHandler ValidateAsyncEvent;

		private readonly IZentaNorAdapter zentaNorAdapter;
		private readonly ITaskFactoryHelper taskFactoryHelper;
		private readonly ViewModelFactory viewModelFactory;
		private readonly AsyncEventHelper asyncEventHelper;
		private readonly IExceptionLogger exceptionLogger;
		private readonly IPromptIfEmptyHelper promptIfEmptyHelper;
		/// <summary>
		/// Replaced by each Validate or ValidateAsync call; CheckResult returns the latest one.
		/// </summary>
		private IValidateProfileResult validateResult;

		public ValidateProfileProxy(IZentaNorAdapter zentaNorAdapter,
			ITaskFactoryHelper taskFactoryHelper,
			ViewModelFactory viewModelFactory,
			AsyncEventHelper asyncEventHelper,
			IExceptionLogger exceptionLogger,
			IPromptIfEmptyHelper promoIfEmptyHelper,
			IOfflineModeManager offlineModeManager) : base(offlineModeManager)
		{
			this.zentaNorAdapter = zentaNorAdapter;
			this.taskFactoryHelper = taskFactoryHelper;
			this.viewModelFactory = viewModelFactory;
			this.asyncEventHelper = asyncEventHelper;
			this.exceptionLogger = exceptionLogger;
			this.promptIfEmptyHelper = promoIfEmptyHelper;
		}

		public IValidateProfileResult CheckResult()
		{
			return validateResult;
		}

		[JournalMethod]
		public IValidateProfileResult Validate([JournalParameter(Name = "doc id")] string documentId)
		{
			CallInformation callInformation = new CallInformation();
			callInformation.Instance = this;
			callInformation.Method = MethodBase.GetCurrentMethod();
			callInformation.MethodArguments = new object[] { documentId };
			IExtensibilityJournalDecorator.Value.OnEntry(callInformation);

			// Reset first so that any failure below still fills a fresh object, never the previous
			// call's.
			validateResult = new ValidateProfileResult();
			try
			{
				// On authentication failure the callback marks InternalError and validation is
				// skipped; the callback's parameter is not used.
				if (TryAuthenticate(operationResult =>
				{
					validateResult.InitializeResult((int)ValidationProfileResult.InternalError);
				}))
				{
					ExecuteValidateProfile(documentId, validateResult);
				}
			}
			catch (Exception ex)
			{
				exceptionLogger.Log(ex, true);
				validateResult.InitializeResult((int)ValidationProfileResult.InternalError);
			}
			return validateResult;
		}

		[JournalMethod]
		public void ValidateAsync([JournalParameter(Name = "doc id")] string documentId, bool raiseEvent = true)
		{
			CallInformation callInformation = new CallInformation();
			callInformation.Instance = this;
			callInformation.Method = MethodBase.GetCurrentMethod();
			callInformation.MethodArguments = new object[] { documentId, raiseEvent };
			IExtensibilityJournalDecorator.Value.OnEntry(callInformation);

			// The task captures this local, so it fills the object made for this call even if a
			// later call replaces the field.
			IValidateProfileResult result = validateResult = new ValidateProfileResult();
			taskFactoryHelper.StartNew(() =>
			{
				if (TryAuthenticate(operationResult =>
				{
					result.InitializeResult((int)ValidationProfileResult.InternalError);
					RaiseValidationProfileEvent(result, raiseEvent);
				}))
				{
					ExecuteValidateProfile(documentId, result);
					RaiseValidationProfileEvent(result, raiseEvent);
				}
			}, ex =>
			{
				// Exceptions from the task are logged and reported as InternalError.
				exceptionLogger.Log(ex, true);
				result.InitializeResult((int)ValidationProfileResult.InternalError);
				RaiseValidationProfileEvent(result, raiseEvent);
			});
		}

		private void ExecuteValidateProfile(string documentId, IValidateProfileResult result)
		{
			// A null or empty id fails as InternalError before any adapter call.
			if (string.IsNullOrEmpty(documentId))
			{
				result.InitializeResult((int)ValidationProfileResult.InternalError);
				return;
			}

			DocumentInfo documentInfo = null;
			try
			{
				// Fetch failures are logged and mapped to InternalError instead of being thrown.
				documentInfo = zentaNorAdapter.GetDocumentInfo(documentId, null, true, null, false, true,
					OptionalAttributesHolder.ValidateProfileAttributes, false, false).ToResult(null);
			}
			catch (Exception ex)
			{
				exceptionLogger.Log(ex, true);
				result.InitializeResult((int)ValidationProfileResult.InternalError);
				return;
			}

			promptIfEmptyHelper.UpdateTreatAsRequired(documentInfo.ProfileAttributes, documentInfo.CabinetId,
				documentInfo.HasAdminPermision, false);
			var allowClosedAttributes = LocationMetadataLoadingHelper.
				CheckFilingToClosedAttributesAllowed(documentInfo.CabinetId, zentaNorAdapter);

			// Each attribute becomes a view model whose Model is checked below; linked attributes
			// are resolved before dynamic states are recalculated.
			var attributes = documentInfo.ProfileAttributes
				.ConvertAll(attribute => viewModelFactory.CreateProfileAttributeViewModel(attribute, false, true, true,
				allowClosedAttributes));

			ProfileAttributesHelper.ResolveLinkedAttributes(attributes);
			ProfileAttributesHelper.RecalculateDynamicAttributesStates(attributes);

			// Starts as Successful and can only gain flags; e.g. one blank required attribute plus
			// one blank prompt-if-empty attribute gives Successful with Required and PromptIfEmpty
			// OR-ed in.
			var validationProfileResult = ValidationProfileResult.Successful;

			foreach (var attribute in attributes)
			{
				var checkRequiredMsg = attribute.Model.CheckRequired();
				var requiredValueChecked = attribute.Model.Value;
				// While Required is unset, a blank attribute with the Required check adds it.
				// Otherwise the PromptIfEmpty branch is tried, so once Required is set, a blank
				// attribute with both checks can add PromptIfEmpty.
				if (checkRequiredMsg.HasFlag(ProfileRequiredCheckResult.Required) && !validationProfileResult.HasFlag(ValidationProfileResult.Required) && string.IsNullOrEmpty(requiredValueChecked))
				{
					validationProfileResult |= ValidationProfileResult.Required;
				}
				else if (checkRequiredMsg.HasFlag(ProfileRequiredCheckResult.PromptIfEmpty) && !validationProfileResult.HasFlag(ValidationProfileResult.PromptIfEmpty) && string.IsNullOrEmpty(requiredValueChecked))
				{
					validationProfileResult |= ValidationProfileResult.PromptIfEmpty;
				}
				// Stops once both flags are set, since later attributes can add nothing more.
				if (validationProfileResult.HasFlag(ValidationProfileResult.Required) && validationProfileResult.HasFlag(ValidationProfileResult.PromptIfEmpty))
				{
					break;
				}
			}

			result.InitializeResult((int)validationProfileResult);
		}

		/// <summary>
		/// With raiseEvent set, the event carries the result's value. Without it, the result is
		/// re-initialized with its own value and is read through CheckResult.
		/// </summary>
		private void RaiseValidationProfileEvent(IValidateProfileResult result, bool raiseEvent)
		{
			if (raiseEvent)
			{
				var validationEventArg = new ValidateProfileEventArg(result.ValidationResult);
				TraceHelper.TraceEvent(ValidateAsyncEvent, typeof(ValidateProfileEventArg), validationEventArg);

				asyncEventHelper.RaiseAsyncEvent(() => ValidateAsyncEvent != null, () => ValidateAsyncEvent(this, validationEventArg));
				return;
			}

			result.InitializeResult(result.ValidationResult);
		}

		void IValidateProfileProxy.SetAuthorizationContext(IAuthorizationContext context)
		{
			SetAuthorizationContext(context);
		}
	}
}
