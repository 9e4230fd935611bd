/*
 * Backs one attachment entry whose name the user can rename and which may be converted to PDF.
 * Initialize must be called before anything else: it sets the model, the supported-format flag and
 * the starting name, then builds the edit, display and restore commands and their subscriptions.
 * Validation stays silent until ShowValidation switches it on, which also happens the first time
 * edit mode is entered. After that, every change to the name or the maximum length revalidates
 * through the file name validator. DefineWhetherApplicationToConvertIsInstalled sets a tooltip and
 * a flag from which Office application handles the extension.
 */
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Client.Presentation.Tools;
using System;
using System.Linq;
using System.Reactive.Linq;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels;

public class AttachmentViewModel : NotifyDataErrorInfoViewModelBase
{
	/// <summary>
	/// Application names inserted into the not-installed message.
	/// </summary>
	private const string WORD_APPLICATION_NAME       = "Word";
	private const string EXCEL_APPLICATION_NAME      = "Excel";
	private const string POWERPOINT_APPLICATION_NAME = "PowerPoint";
	private const string VISIO_APPLICATION_NAME      = "Visio";

	private readonly IExceptionLogger  exceptionLogger;
	private readonly IFileNameValidator fileNameValidator;

	private string userModifiedAttachmentNameWithoutExtension;
	private bool   isInEditMode;
	private int    maxAllowedAttachmentsName;
	/// <summary>
	/// Validation gate; it starts false so a freshly loaded name shows no errors, and nothing here
	/// resets it to false.
	/// </summary>
	private bool   shouldShowValidation;
	/// <summary>
	/// Name captured each time edit mode is entered; the restore command writes it back.
	/// </summary>
	private string previousAppliedName;
	private bool   shouldBeConvertedToPdf;

	private bool   isAppropriateApplicationInstalled;
	private string itemToolTip;

	public AttachmentViewModel(IExceptionLogger  exceptionLogger, IFileNameValidator fileNameValidator)
		: base(nameof(UserModifiedAttachmentNameWithoutExtension))
	{
		this.exceptionLogger  = exceptionLogger;
		this.fileNameValidator = fileNameValidator;

		shouldShowValidation = false;
	}

	public void Initialize(AttachmentModel model)
	{
		Model = model;

		ItemToolTip          = string.Empty;
		IsSupportedFormat    = PdfConversionHelper.IsSupportedExtension(Model.AttachmentExtension, true);
		UserModifiedAttachmentNameWithoutExtension = Model.AttachmentNameWithoutExtension;
		previousAppliedName  = Model.AttachmentNameWithoutExtension;

		// Enabled only while not editing.
		GoToEditModeCommand = ReactiveCommand.Create(
			this.WhenAnyValue(vm => vm.IsInEditMode)
				.Select(isInEditMode => !isInEditMode));

		GoToEditModeCommand.SubscribeSafe(_ =>
		{
			IsInEditMode = true;
			// On the first entry into edit mode, validation is switched on and the current name is
			// checked at once.
			if (!shouldShowValidation)
			{
				ShowValidation();
			}
		}, exceptionLogger);

		// Enabled only while editing.
		GoToDisplayModeCommand = ReactiveCommand.Create(this.WhenAnyValue(vm => vm.IsInEditMode));

		GoToDisplayModeCommand.SubscribeSafe(_ =>
		{
			// A blank result falls back to the model's original name, for example "  " trims to ""
			// and becomes the model name.
			UserModifiedAttachmentNameWithoutExtension = UserModifiedAttachmentNameWithoutExtension.Trim();

			if (string.IsNullOrEmpty(UserModifiedAttachmentNameWithoutExtension))
			{
				UserModifiedAttachmentNameWithoutExtension = Model.AttachmentNameWithoutExtension;
			}

			IsInEditMode = false;
		}, exceptionLogger);

		RestorePreviousEnteredNameCommand = ReactiveCommand.Create(null);

		// Writes back the snapshot name, then runs the display command, which trims it and leaves
		// edit mode; InvokeCommand runs that command only while it can execute, that is, while
		// editing.
		RestorePreviousEnteredNameCommand
			.Do(_ => UserModifiedAttachmentNameWithoutExtension = previousAppliedName)
			.InvokeCommand(GoToDisplayModeCommand);

		// Snapshots the name at the moment editing starts, so restore undoes only this session's
		// edits.
		this.WhenAnyValue(vm => vm.IsInEditMode)
			.Where(isInEditMode => isInEditMode).SubscribeUISafe(_ => previousAppliedName = UserModifiedAttachmentNameWithoutExtension, exceptionLogger);

		// WhenAnyValue also emits the current values at once, and the Where filter drops them and
		// later changes until validation is on.
		this.WhenAnyValue(vm => vm.UserModifiedAttachmentNameWithoutExtension, vm => vm.MaxAllowedAttachmentsName)
			.Where(tuple => shouldShowValidation)
			.SubscribeSafe(tuple => { ValidateAttachmentName(tuple.Item1, tuple.Item2); }, exceptionLogger);
	}

	public void DefineWhetherApplicationToConvertIsInstalled(InstalledOfficeAppsInfo installedAppToConvert)
	{
		// Unsupported formats leave the tooltip empty and the installed flag unchanged.
		if (!IsSupportedFormat)
		{
			return;
		}

		// The checks run in the order Word, Excel, PowerPoint, Visio, and the first message wins;
		// for example, a Word extension with Word missing yields the message naming Word.
		ItemToolTip = CheckDocumentCanBeConverted(() => CheckDocumentCanBeConvertedByOfficeApp(PdfConversionHelper.IsWordExtension, installedAppToConvert.IsWordAppInstalled, WORD_APPLICATION_NAME),
			() => CheckDocumentCanBeConvertedByOfficeApp(PdfConversionHelper.IsExcelExtension,      installedAppToConvert.IsExcelAppInstalled,      EXCEL_APPLICATION_NAME),
			() => CheckDocumentCanBeConvertedByOfficeApp(PdfConversionHelper.IsPowerPointExtension, installedAppToConvert.IsPowerPointAppInstalled, POWERPOINT_APPLICATION_NAME),
			() => CheckDocumentCanBeConvertedByOfficeApp(PdfConversionHelper.IsVisioExtension,      installedAppToConvert.IsVisioAppInstalled,      VISIO_APPLICATION_NAME));

		// True exactly when no check produced a message.
		IsAppropriateApplicationInstalled = string.IsNullOrWhiteSpace(ItemToolTip);
	}

	private string CheckDocumentCanBeConverted(params Func<string>[] documentCanBeConvertedChecks)
	{
		// Stops at the first non-blank message; returns empty if all checks pass.
		foreach (var documentCanBeConvertedCheck in documentCanBeConvertedChecks)
		{
			var validationResult = documentCanBeConvertedCheck();
			if (!string.IsNullOrWhiteSpace(validationResult))
			{
				return validationResult;
			}
		}

		return string.Empty;
	}

	private string CheckDocumentCanBeConvertedByOfficeApp(Func<string, bool> checkIsApplicationExtension, bool isApplicationInstalled, string applicationName)
	{
		// An application whose extensions don't match never blocks conversion.
		if (checkIsApplicationExtension(Model.AttachmentExtension) && !isApplicationInstalled)
		{
			return string.Format(Properties.Resources.ApplicationToConvertIsntInstalled, applicationName);
		}

		return string.Empty;
	}

	public void ShowValidation()
	{
		shouldShowValidation = true;
		ValidateAttachmentName(UserModifiedAttachmentNameWithoutExtension, MaxAllowedAttachmentsName);
	}

	private void ValidateAttachmentName(string name, int maxNameLength)
	{
		// Surrounding spaces are trimmed so they don't count toward the length limit.
		var attachmentName = name.Trim();
		var validationErrors = fileNameValidator.ValidateAttachmentFileName(attachmentName, 
																			Model.AttachmentExtension, 
																			maxNameLength);

		SetValidationErrors(validationErrors);
	}

	/// <summary>
	/// Set by Initialize; assigning it later raises no change notification.
	/// </summary>
	public AttachmentModel Model { get; set; }

	public string UserModifiedAttachmentNameWithoutExtension
	{
		get => userModifiedAttachmentNameWithoutExtension;
		set => this.RaiseAndSetIfChanged(ref userModifiedAttachmentNameWithoutExtension, value);
	}

	public int MaxAllowedAttachmentsName
	{
		get => maxAllowedAttachmentsName;
		set => this.RaiseAndSetIfChanged(ref maxAllowedAttachmentsName, value);
	}

	public bool IsInEditMode
	{
		get => isInEditMode;
		set => this.RaiseAndSetIfChanged(ref isInEditMode, value);
	}

	public bool ShouldBeConvertedToPdf
	{
		get => shouldBeConvertedToPdf;
		set => this.RaiseAndSetIfChanged(ref shouldBeConvertedToPdf, value);
	}

	public bool IsSupportedFormat { get; private set; }

	public bool IsAppropriateApplicationInstalled
	{
		get => isAppropriateApplicationInstalled;
		set => this.RaiseAndSetIfChanged(ref isAppropriateApplicationInstalled, value);
	}

	public string ItemToolTip
	{
		get => itemToolTip;
		set => this.RaiseAndSetIfChanged(ref itemToolTip, value);
	}

	/// <summary>
	/// Created in Initialize, so they are null before it runs.
	/// </summary>
	public IReactiveCommand<object> GoToEditModeCommand { get; set; }

	public IReactiveCommand<object> GoToDisplayModeCommand { get; set; }

	public IReactiveCommand<object> RestorePreviousEnteredNameCommand { get; set; }
}
