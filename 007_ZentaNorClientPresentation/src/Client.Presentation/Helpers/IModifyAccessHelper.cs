/*
 * Contract for showing a modify-access dialog and applying its result as permissions. The result
 * goes either to one item by envelope id or to a container within a cabinet.
 */
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Presentation.ViewModels.ModifyAccess;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Contracts.Models.V2;
using System;
using System.Collections.Generic;
using System.Reactive;
using NdSecurityTemplate = ZentaNor.Rest.Client.DTO.NdSecurityTemplate;

namespace ZentaNor.Client.Presentation.Helpers
{
    public interface IModifyAccessHelper
    {
        /// <summary>
        /// The returned observable carries the dialog's view model. The optional template, profile
        /// values and container flag default to null, null and false.
        /// </summary>
        IObservable<ModifyAccessDialogViewModel> ShowModifyAccessDialog(string cabinetId, StorageItemInfo storageItemInfo, NdSecurityTemplate securityTemplate = null, IList<ProfileValue> profileValues = null, bool isContainerModifyAccess = false);

        void UpdatePermissions(string envelopeId, ModifyAccessDialogViewModel modifyAccessDialogViewModel);

        void UpdateContainerPermissions(string cabinetId, string containerId, ModifyAccessDialogViewModel modifyAccessDialogViewModel);
    }
}
