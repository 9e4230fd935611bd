/*
 * Runs the modify-access flow for documents and containers: a DLP check, the modify-access dialog,
 * and saving the edited permissions. ShowModifyAccessDialog checks the DLP rule for documents (all
 * other items pass automatically). It then either shows the violation message or opens the dialog,
 * and emits the dialog view model only when the user confirms; in every other case it emits null.
 * Callers pass that view model to UpdatePermissions or UpdateContainerPermissions, which send the
 * permission list through the echoing service adapter and show an error box on failure. A null
 * view model is ignored there, so a cancelled dialog needs no extra check.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;

using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Properties;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.ViewModels;
using ZentaNor.Client.Presentation.ViewModels.ModifyAccess;
using ZentaNor.Client.Presentation.Views;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Contracts.Models.V2;
using DlpRuleCheckResult = ZentaNor.Client.Common.Contracts.Models.DlpRuleCheckResult;
using NdSecurityTemplate = ZentaNor.Rest.Client.DTO.NdSecurityTemplate;

namespace ZentaNor.Client.Presentation.Helpers
{
    public class ModifyAccessHelper : IModifyAccessHelper
    {
        #region Fields

        private readonly IDlpRuleChecker dlpRuleChecker;
        private readonly IExceptionLogger exceptionLogger;
        private readonly IDialogFactory dialogFactory;
        private readonly ViewModelFactory viewModelFactory;
        private readonly IEchoingServiceAdapter echoingServiceAdapter;

        #endregion

        #region Constructors

        public ModifyAccessHelper(IDlpRuleChecker dlpRuleChecker, IExceptionLogger exceptionLogger, IDialogFactory dialogFactory, ViewModelFactory viewModelFactory, IEchoingServiceAdapter echoingServiceAdapter)
        {
            this.dlpRuleChecker = dlpRuleChecker;
            this.exceptionLogger = exceptionLogger;
            this.dialogFactory = dialogFactory;
            this.viewModelFactory = viewModelFactory;
            this.echoingServiceAdapter = echoingServiceAdapter;
        }
        #endregion

        #region Public Methods

        public IObservable<ModifyAccessDialogViewModel> ShowModifyAccessDialog(string cabinetId, StorageItemInfo storageItemInfo, NdSecurityTemplate securityTemplate = null, System.Collections.Generic.IList<ProfileValue> profileValues = null, bool isContainerModifyAccess = false)
        {
            return CheckDlp(storageItemInfo)
                .ObserveOnUI()
                .Select(checkResult =>
            {
                try
                {

                    // A failed check shows the violation text and emits null, so the dialog is
                    // never opened.
                    if (!checkResult.HasPassed)
                    {
                        DlpHelper.ShowViolationMessage(checkResult, this.dialogFactory);
                        return null;
                    }

                    var modifyAccessDlg = this.viewModelFactory.CreateModifyAccessDialogViewModel(cabinetId, storageItemInfo, securityTemplate, profileValues, isContainerModifyAccess);

                    // ShowDialog returns a nullable result. Only an explicit true emits the view
                    // model; false or null fall through to the final null.
                    var dialogResult = this.dialogFactory.ShowDialog<ModifyAccessDialog>(modifyAccessDlg, false);

                    if (dialogResult == true)
                    {
                        return modifyAccessDlg;
                    }
                }
                catch (Exception e)
                {
                    // Exceptions are handled here and turned into a null emission, so they do not
                    // fault the observable.
                    this.exceptionLogger.Handle(e);
                }
                return null;
            });
        }

        public void UpdatePermissions(string envelopeId, ModifyAccessDialogViewModel modifyAccessDialogViewModel)
        {
            if (modifyAccessDialogViewModel != null)
            {
                // When the list can be frozen but the freeze option is hidden, null is sent;
                // otherwise the dialog's IsAccessListFrozen value is sent. Example: can be frozen
                // true and option shown false gives null; option shown true gives the checkbox
                // value.
                var freezeAcl = modifyAccessDialogViewModel.AccessListCanBeFrozen && !modifyAccessDialogViewModel.ShowFreezeAclOption ? (bool?)null : modifyAccessDialogViewModel.IsAccessListFrozen;

                try
                {
                    // Each permission list item contributes its NdDocumentPermission, kept in list
                    // order.
                    var result = this.echoingServiceAdapter.UpdateDocumentPermissions(envelopeId, modifyAccessDialogViewModel.PermissionListItems.Select(i => i.NdDocumentPermission).ToList(), freezeAcl);

                    // An unsuccessful result and an exception both end in the same error box; only
                    // the exception is also logged.
                    if (!result.IsSuccessful)
                    {
                        this.ShowUpdateAclError(Resources.UnableToModifyAccessMessage, Resources.ErrorMessageBoxCaption);
                    }
                }
                catch (Exception e)
                {
                    this.exceptionLogger.Log(e, true, false);
                    this.ShowUpdateAclError(Resources.UnableToModifyAccessMessage, Resources.ErrorMessageBoxCaption);
                }
            }
        }

        public void UpdateContainerPermissions(string cabinetId, string containerId, ModifyAccessDialogViewModel modifyAccessDialogViewModel)
        {
            if (modifyAccessDialogViewModel != null)
            {
                try
                {
                    // Works like UpdatePermissions, but sends no freeze flag and shows the
                    // container-specific error text.
                    var result = this.echoingServiceAdapter.UpdateContainerPermissions(cabinetId, containerId, modifyAccessDialogViewModel.PermissionListItems.Select(i => i.NdDocumentPermission).ToList());

                    if (!result.IsSuccessful)
                    {
                        this.ShowUpdateAclError(Resources.UnableToModifyContainerAccessMessage, Resources.ErrorMessageBoxCaption);
                    }
                }
                catch (Exception e)
                {
                    this.exceptionLogger.Log(e, true, false);
                    this.ShowUpdateAclError(Resources.UnableToModifyContainerAccessMessage, Resources.ErrorMessageBoxCaption);
                }
            }
        }

        private void ShowUpdateAclError(string messageBoxText, string caption)
        {
            this.dialogFactory.ShowMessageBox(messageBoxText, caption, MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.None, false);
        }

        #endregion

        #region Methods

        private IObservable<DlpRuleCheckResult> CheckDlp(StorageItemInfo storageItemInfo)
        {
            // Only documents are checked against the ModifyAccess rule, using the item's id and
            // version. Every other item type, and a null item, gets a result with both checks
            // passed.
            if (storageItemInfo?.ItemType == StorageItemType.Document)
            {
                return Observable.Start(() => this.dlpRuleChecker.CheckRule(new EnvelopeIdDescription
                {
                    StringRepresentation = storageItemInfo.Id,
                    VersionNumber = storageItemInfo.Version
                }, DlpRules.ModifyAccess).ToResult());
            }

            return Observable.Return(new DlpRuleCheckResult { PassedDlpRuleCheck = true, PassedMipCheck = true });
        }

        #endregion
    }
}
