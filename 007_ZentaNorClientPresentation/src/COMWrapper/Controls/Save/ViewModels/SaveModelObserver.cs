/*
 * Specialises the save observer for saving a document, adding file name, version, overwrite and
 * conflict state that mostly pass through to the SaveModel DTO. Several [SelfValidation] methods
 * build the error list. They check file and version names through the injected IFileNameValidator,
 * the version description, and the destination directory, which is skipped when an existing
 * document is selected. They also check the last server result stored by SetLastOperationResult
 * and whether a read-only document would overwrite itself. Every error attaches to FileName except
 * the version-description one.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Linq.Expressions;
using ZentaNor.Client.Common.Contracts.Models;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;
using ZentaNor.Rest.Contracts.Enums;
using ReactiveUI;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Enums;
using Resources = ZentaNor.Client.Common.Properties.Resources;
using ValidationResult = Microsoft.Practices.EnterpriseLibrary.Validation.ValidationResult;

namespace ZentaNor.Client.Presentation.ViewModels
{
  [HasSelfValidation]
  public class SaveModelObserver : SaveModelBaseObserver<SaveModel>
  {
    /// <summary>
    /// Injected through the constructor and used only by Validate for the name checks.
    /// </summary>
    private readonly IFileNameValidator fileNameValidator;

    /// <summary>
    /// Property key for version-description errors, so they show against that field instead of
    /// FileName.
    /// </summary>
    public const string VERSION_DESCRIPTION_KEY = "VersionDescription";
    
    /// <summary>
    /// Written only by SetLastOperationResult and read by ValidateTargetDocument.
    /// </summary>
    private OperationStatus conflictStatus;
    private string conflictMessage;
    private BaseAfterSaveCommand result;
    private List<string> customNavigationPath;
    private IList<DocumentTypeFilterItem> supportedFileTypes;
    private NdDirectoryMetadata initialMetadata;

    public SaveModelObserver(IFileNameValidator fileNameValidator, SaveModel saveDtoModel, List<string> navigationPath)
    : base(saveDtoModel)
    {
      this.fileNameValidator = fileNameValidator;
      CustomNavigationPath = navigationPath;
      // True only for a non-null, non-empty path; e.g. null or an empty list gives false, a
      // one-entry list gives true.
      IgnoreLocationIfPathPresents = navigationPath != null ? navigationPath.Any() : false;
    }

    [SelfValidation]
    protected void Validate(ValidationResults validationResults)
    {
      // Merges every result from the name validators into this object's results.
      validationResults.AddAllResults(fileNameValidator.ValidateFileName(this, FileName));
      validationResults.AddAllResults(fileNameValidator.ValidateVersionName(this, VersionName));

      // VersionDescriptionValidator returns false for an unacceptable description.
      if (!VersionDescriptionValidator.Validate(VersionDescription))
      {
        validationResults.AddResult(new ValidationResult(Properties.Resources.InvalidVersionDescription, this, VERSION_DESCRIPTION_KEY, null, null));
      }
    }
    protected override string GetSelectedDirectoryKey()
    {
      // Every directory error from the base class attaches to the FileName field.
      return "FileName";
    }

    /// <summary>
    /// When an existing document is selected, both base checks are skipped, including the
    /// force-foldering error.
    /// </summary>
    [SelfValidation]
    protected override void ValidateSelectedDirectory(ValidationResults validationResults)
    {
      // if user type the name and pick the path from the tree - no need in selected item
      if (SelectedItemModel == null)
      {
        base.ValidateSelectedDirectory(validationResults);
      }
    }

    [SelfValidation]
    protected void ValidateTargetDocument(ValidationResults validationResults)
    {
      string errorMessage;

      // Success and DocumentVersionIsPublishedWithACLFreeze give no error, and each listed
      // conflict maps to a fixed resource message. For example, Hold gives TargetDocumetHoldError.
      // Any other status falls back to the server's message.
      switch (conflictStatus)
      {
        case OperationStatus.DocumentVersionIsPublishedWithACLFreeze:
        case OperationStatus.Success:
          errorMessage = null;
          break;

        case OperationStatus.DocumentCheckedout:
          errorMessage = Resources.TargetDocumetCheckoutError;
          break;

        case OperationStatus.SignedDocument:
          errorMessage = Resources.TargetDocumetSignedError;
          break;

        case OperationStatus.DocumentLocked:
          errorMessage = Resources.TargetDocumetVersionLockedError;
          break;

        case OperationStatus.Hold:
          errorMessage = Resources.TargetDocumetHoldError;
          break;

        case OperationStatus.ValidationWarning:
          errorMessage = Resources.ConnectionIssueWithProfileUpdateAttributes;
          break;

        case OperationStatus.Locked:
          errorMessage = Resources.TargetDocumetLockedError;
          break;

        default:
          errorMessage = conflictMessage;
          break;
      }

      // A null or empty message, including an empty server message, adds no error.
      if (!string.IsNullOrEmpty(errorMessage))
      {
        validationResults.AddResult(new ValidationResult(errorMessage, this, "FileName", null, null));
      }
    }

    [SelfValidation]
    protected void ValidateSelfOverwrite(ValidationResults validationResults)
    {
      // Applies only when an existing version is being saved over and the document is read-only.
      // The selected item must also be the echoed document itself, compared by Identifier.
      if (DocumentEchoInfo != null && SelectedItemModel != null && !IsNewVersion && IsReadOnly && SelectedItemModel.Identifier == DocumentEchoInfo.NdDocumentEchoInfo.Identifier)
      {
        // Only the SelectOtherLocation answer blocks the save; other answers add no error here.
        if (OverwriteConfirmationAnswer == OverwriteConfirmationResult.SelectOtherLocation)
        {
          validationResults.AddResult(new ValidationResult(Resources.DocumentReadOnly, this, "FileName", null, null));
        }
      }
    }

    #region public properties
    /// <summary>
    /// Only stores the status and message; they take effect on the next validation pass, not
    /// immediately.
    /// </summary>
    public void SetLastOperationResult(Rest.Contracts.Models.OperationResult operationResult)
    {
      conflictStatus = operationResult.Status;
      conflictMessage = operationResult.StatusMessage;
    }

    public DocumentInfo SelectedItemModel
    {
      get { return SaveDtoModel.SelectedItemModel; }
      set
      {
        SaveDtoModel.SelectedItemModel = value;
        this.RaisePropertyChanged(vm => vm.SelectedItemModel);
      }
    }

    /// <summary>
    /// A plain flag kept on the observer, not in the DTO, and it raises no notification.
    /// </summary>
    public bool PerformValidationAfterPathProcessing { get; set; }

    public DocumentEchoInfo DocumentEchoInfo
    {
      get { return SaveDtoModel.DocumentEchoInfo; }
      set
      {
        SaveDtoModel.DocumentEchoInfo = value;
        this.RaisePropertyChanged(vm => vm.DocumentEchoInfo);
      }
    }

    public CompareDocumentsData CompareDocumentsData => SaveDtoModel.CompareDocumentsData;

    /// <summary>
    /// Required takes its message from the EmptyField resource in the contracts project.
    /// </summary>
    [IgnoreNulls]
    [Required(ErrorMessageResourceType = typeof(Common.Contracts.Properties.Resources), ErrorMessageResourceName = "EmptyField")]
    [DisplayName("File Name")]
    public string FileName
    {
      get { return SaveDtoModel.FileName; }
      set
      {
        if (SaveDtoModel.FileName != value)
        {
          SaveDtoModel.FileName = value;
          this.RaisePropertyChanged(vm => vm.FileName);
        }
      }
    }

    public DocumentTypeFilterItem SelectedExtension
    {
      get { return SaveDtoModel.SelectedExtension; }
      set
      {
        if (SaveDtoModel.SelectedExtension != value)
        {
          SaveDtoModel.SelectedExtension = value;
          this.RaisePropertyChanged(vm => vm.SelectedExtension);
        }
      }
    }

    public string VersionDescription
    {
      get { return SaveDtoModel.VersionDescription; }
      set
      {
        if (SaveDtoModel.VersionDescription != value)
        {
          SaveDtoModel.VersionDescription = value;
          this.RaisePropertyChanged(vm => vm.VersionDescription);
        }
      }
    }

    /// <summary>
    /// VersionName and IsSubVersion pass through without raising notifications.
    /// </summary>
    public string VersionName
    {
      get { return SaveDtoModel.VersionName; }
      set { SaveDtoModel.VersionName = value; }
    }

    public bool IsNewVersion
    {
      get { return SaveDtoModel.IsNewVersion; }
      set
      {
        if (SaveDtoModel.IsNewVersion != value)
        {
          SaveDtoModel.IsNewVersion = value;

          this.RaisePropertyChanged(vm => vm.IsNewVersion);
        }
      }
    }

    public bool IsSubVersion
    {
      get { return SaveDtoModel.IsSubVersion; }
      set { SaveDtoModel.IsSubVersion = value; }
    }

    public bool IsNew
    {
      get { return SaveDtoModel.IsNew; }
      set
      {
        if (SaveDtoModel.IsNew != value)
        {
          SaveDtoModel.IsNew = value;
          this.RaisePropertyChanged(vm => vm.IsNew);
        }
      }
    }

    public bool IsOfficialVersion
    {
      get { return SaveDtoModel.IsOfficialVersion; }
      set
      {
        if (SaveDtoModel.IsOfficialVersion != value)
        {
          SaveDtoModel.IsOfficialVersion = value;
          this.RaisePropertyChanged(vm => vm.IsOfficialVersion);
        }
      }
    }

    /// <summary>
    /// Read by ValidateSelfOverwrite to decide whether overwriting a read-only document is an
    /// error.
    /// </summary>
    public OverwriteConfirmationResult? OverwriteConfirmationAnswer
    {
      get { return SaveDtoModel.OverwriteConfirmationAnswer; }
      set
      {
        if (SaveDtoModel.OverwriteConfirmationAnswer != value)
        {
          SaveDtoModel.OverwriteConfirmationAnswer = value;
          this.RaisePropertyChanged(vm => vm.OverwriteConfirmationAnswer);
        }
      }
    }

    public bool ForceShowProfileAttributes
    {
      get => SaveDtoModel.ForceShowProfileAttributes;
      set
      {
        if (SaveDtoModel.ForceShowProfileAttributes != value)
        {
          SaveDtoModel.ForceShowProfileAttributes = value;
          this.RaisePropertyChanged(vm => vm.ForceShowProfileAttributes);
        }
      }
    }

    public bool IsReadOnly
    {
      get { return SaveDtoModel.IsReadOnly; }
      set
      {
        if (SaveDtoModel.IsReadOnly != value)
        {
          SaveDtoModel.IsReadOnly = value;
          this.RaisePropertyChanged(vm => vm.IsReadOnly);
        }
      }
    }

    /// <summary>
    /// Backed by a local field; RaiseAndSetIfChanged notifies only when the new value differs.
    /// </summary>
    public BaseAfterSaveCommand Result
    {
      get => result;
      set => this.RaiseAndSetIfChanged(ref result, value);
    }

    /// <summary>
    /// Assigned in the constructor before IgnoreLocationIfPathPresents is computed; replacing it
    /// later does not recompute that flag.
    /// </summary>
    public List<string> CustomNavigationPath
    {
      get => customNavigationPath;
      set => this.RaiseAndSetIfChanged(ref customNavigationPath, value);
    }

    /// <summary>
    /// Ignore carousel if path was specified(from local docs)
    /// </summary>
    public bool IgnoreLocationIfPathPresents { get; set; }

    /// <summary>
    /// Held on the observer rather than the DTO, like Result and InitialMetadata.
    /// </summary>
    public IList<DocumentTypeFilterItem> SupportedFileTypes
    {
      get { return supportedFileTypes; }
      set { this.RaiseAndSetIfChanged(ref supportedFileTypes, value); }
    }

    public NdDirectoryMetadata InitialMetadata
    {
      get { return initialMetadata; }
      set { this.RaiseAndSetIfChanged(ref initialMetadata, value); }
    }

    public bool IsNewCopy
    {
      get => SaveDtoModel.IsNewCopy;
      set
      {
        if (SaveDtoModel.IsNewCopy != value)
        {
          SaveDtoModel.IsNewCopy = value;
          this.RaisePropertyChanged(vm => vm.IsNewCopy);
        }
      }
    }

    /// <summary>
    /// CreateBookmarks, BookmarksType and AllowClosedAttributes pass through to the DTO without
    /// raising notifications.
    /// </summary>
    public bool CreateBookmarks
    {
      get => SaveDtoModel.CreateBookmarks;
      set => SaveDtoModel.CreateBookmarks = value;
    }

    public BookmarksType BookmarksType
    {
      get => SaveDtoModel.BookmarksType;
      set => SaveDtoModel.BookmarksType = value;
    }

    public bool? AllowClosedAttributes
    {
      get => SaveDtoModel.AllowClosedAttributes;
      set => SaveDtoModel.AllowClosedAttributes = value;
    }
    #endregion
  }
}
