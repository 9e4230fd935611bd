/*
 * Wraps a save DTO of type T in a ReactiveUI view model. Most properties read and write straight
 * through to the wrapped model, and most setters raise change notifications so bound views
 * refresh. Enterprise Library validation finds this class's [SelfValidation] method through
 * [HasSelfValidation], and it validates each profile attribute through the collection validator.
 * ValidateSelectedDirectory checks the chosen destination against the cabinet's force-foldering
 * flag and a set of accepted item types. Each subclass chooses, through GetSelectedDirectoryKey,
 * which property those errors attach to.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using ZentaNor.Client.Common.Contracts.Models;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;
using ZentaNor.Rest.Contracts.Models.V1;
using ReactiveUI;
using ZentaNor.Client.Common.Properties;

namespace ZentaNor.Client.Presentation.ViewModels
{
  [HasSelfValidation]
  public abstract class SaveModelBaseObserver<T> : ReactiveObject where T: SaveModelBase
  {
    /// <summary>
    /// Set once in the constructor; every pass-through property below reads and edits this same
    /// DTO.
    /// </summary>
    private readonly T saveDtoModel;
    /// <summary>
    /// Kept only in this observer, not in the DTO, and its setter raises no change notification.
    /// </summary>
    private NdCabinetSettings currentCabinetSettings;

    protected SaveModelBaseObserver(T saveDtoModel)
    {
      this.saveDtoModel = saveDtoModel;
    }

    public T SaveDtoModel => saveDtoModel;

    /// <summary>
    /// Validates each ProfileAttribute in the list as part of validating this object.
    /// </summary>
    [ObjectCollectionValidator]
    public List<ProfileAttribute> ProfileAttributes
    {
      get { return SaveDtoModel.ProfileAttributes; }
      set
      {
        SaveDtoModel.ProfileAttributes = value;
        // Notifies on every assignment, even when the same list is assigned again.
        this.RaisePropertyChanged(vm => vm.ProfileAttributes);
      }
    }

    public List<NdDocumentPermission> Permissions
    {
      get { return SaveDtoModel.Permissions; }
      set
      {
        SaveDtoModel.Permissions = value;
        this.RaisePropertyChanged(vm => vm.Permissions);
      }
    }

    /// <summary>
    /// Passes through to FreezeAcl without raising a notification, so bindings do not refresh when
    /// code sets it.
    /// </summary>
    public bool? FreezAcl
    {
      get { return SaveDtoModel.FreezeAcl; }
      set { SaveDtoModel.FreezeAcl = value; }
    }

    public string ParentCabinetId
    {
      get { return SaveDtoModel.ParentCabinetId; }
      set
      {
        // The equality guard keeps a repeated assignment from raising a change event, e.g. setting
        // "A" twice notifies once.
        if (SaveDtoModel.ParentCabinetId != value)
        {
          SaveDtoModel.ParentCabinetId = value;
          this.RaisePropertyChanged(vm => vm.ParentCabinetId);
        }
      }
    }


    public CabinetMetadata CurrentCabinet
    {
      get { return SaveDtoModel.CurrentCabinet; }
      set
      {
        SaveDtoModel.CurrentCabinet = value;
        this.RaisePropertyChanged(vm => vm.CurrentCabinet);
      }
    }

    public NdCabinetSettings CurrentCabinetSettings
    {
      get => currentCabinetSettings;
      set => currentCabinetSettings = value;
    }

    public StorageItemInfo SelectedDirectoryModel
    {
      get { return SaveDtoModel.SelectedDirectoryModel; }
      set
      {
        // Writes through the field rather than the SaveDtoModel property, which returns the same
        // object.
        saveDtoModel.SelectedDirectoryModel = value;
        this.RaisePropertyChanged(vm => vm.SelectedDirectoryModel);
      }
    }

    public string FilingContainerId
    {
      get { return SaveDtoModel.FilingContainerId; }
      set
      {
        if (SaveDtoModel.FilingContainerId != value)
        {
          SaveDtoModel.FilingContainerId = value;
          this.RaisePropertyChanged(vm => vm.FilingContainerId);
        }
      }
    }

    public bool IsCabinetDestination
    {
      get { return SaveDtoModel.IsCabinetDestination; }
      set
      {
        if (SaveDtoModel.IsCabinetDestination != value)
        {
          SaveDtoModel.IsCabinetDestination = value;
          this.RaisePropertyChanged(vm => vm.IsCabinetDestination);
        }
      }
    }

    public string ParentWorkspaceId
    {
      get => SaveDtoModel.ParentWorkspaceId;
      set
      {
        if (SaveDtoModel.ParentWorkspaceId != value)
        {
          SaveDtoModel.ParentWorkspaceId = value;
          this.RaisePropertyChanged(vm => vm.ParentWorkspaceId);
        }
      }
    }

    public CabinetInfo CurrentCabinetInfo
    {
      get { return SaveDtoModel.CabinetInfo; }
      set { SaveDtoModel.CabinetInfo = value; }
    }

    /// <summary>
    /// With force-foldering on, any selected destination that is not a Folder gets only the cabinet
    /// error. For example, a Workspace in a force-foldering cabinet returns after that error.
    /// Otherwise a null selection, or a type outside the six accepted workspace, cabinet and folder
    /// kinds, gets InvalidFileDirectory.
    /// </summary>
    [SelfValidation]
    protected virtual void ValidateSelectedDirectory(ValidationResults validationResults)
    {
      string selectedDirectoryKey = GetSelectedDirectoryKey();

      // The early return stops a destination rejected by force-foldering from also collecting the
      // generic directory error.
      if (SelectedDirectoryModel != null && IsForceFolderingEnabled() && SelectedDirectoryModel.ItemType != StorageItemType.Folder)
      {
        AddCabinetForceFolderingError(validationResults);
        return;
      }

      if (SelectedDirectoryModel == null ||
            (SelectedDirectoryModel.ItemType != StorageItemType.Workspace
             && SelectedDirectoryModel.ItemType != StorageItemType.Cabinet
             && SelectedDirectoryModel.ItemType != StorageItemType.Folder && SelectedDirectoryModel.ItemType !=
             StorageItemType.VirtualCabinet && SelectedDirectoryModel.ItemType != StorageItemType.VirtualWorkspace
             && SelectedDirectoryModel.ItemType != StorageItemType.VirtualFolder))
      {
        validationResults.AddResult(new ValidationResult(Resources.InvalidFileDirectory, this, selectedDirectoryKey, null,
                                                         null));
      }
    }

    protected bool IsForceFolderingEnabled()
    {
      // False when no cabinet is loaded, so force-foldering is never enforced without one.
      return CurrentCabinet != null && CurrentCabinet.ForceFoldering;
    }

    protected void AddCabinetForceFolderingError(ValidationResults validationResults)
    {
      string selectedDirectoryKey = GetSelectedDirectoryKey();
      validationResults.AddResult(new ValidationResult(Common.Contracts.Properties.Resources.InvalidFileCabinet, this, selectedDirectoryKey, null, null));
    }

    /// <summary>
    /// The property name both directory errors are keyed to, so the view shows them against that
    /// field.
    /// </summary>
    protected abstract string GetSelectedDirectoryKey();
  }
}
