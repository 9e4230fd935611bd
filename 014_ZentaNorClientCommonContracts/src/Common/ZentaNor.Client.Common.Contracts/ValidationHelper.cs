/*
 * Validation helpers for saving. One checks profile attributes with Enterprise Library validation.
 * The other decides whether a chosen storage location can take a document, returning a resource
 * message on rejection or null on acceptance.
 */
using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Properties;
using ZentaNor.Rest.Contracts.Models.V2;

namespace ZentaNor.Client.Common.Contracts
{
    public static class ValidationHelper
    {
        /// <summary>
        /// Stops at the first attribute that fails its validator, or that reports PromptIfEmpty
        /// when treatPromptIfEmptyAsAnError is set. An empty list passes.
        /// </summary>
        public static bool ValidateProfileAttributes(List<ProfileAttribute> attributes, bool treatPromptIfEmptyAsAnError = false)
        {
            var validator = ValidationFactory.CreateValidator<ProfileAttribute>();

            foreach (var extendedAttribute in attributes)
            {
                if (!validator.Validate(extendedAttribute).IsValid ||
                   (treatPromptIfEmptyAsAnError && extendedAttribute.CheckRequired() == ProfileRequiredCheckResult.PromptIfEmpty))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The checks run in order and the first hit wins. Forced foldering rejects any non-folder,
        /// a filter included. Otherwise a filter passes with no further checks. A workspace is
        /// rejected when the cabinet disallows filing there, and a folder needs Edit permission.
        /// </summary>
        public static string ValidateContainerForSaving(ContainerPermission permissionsList, ShortCabinetMetadata cabinetMetadata, StorageItemInfo directoryForSaving)
        {
            if (cabinetMetadata != null && cabinetMetadata.ForceFoldering && directoryForSaving.ItemType != StorageItemType.Folder)
            {
                return Resources.InvalidFileCabinet;
            }

            if (directoryForSaving.ItemType == StorageItemType.Filter)
            {
                return null;
            }

            if (cabinetMetadata != null && !cabinetMetadata.AllowFileInWorkspaces && directoryForSaving.ItemType == StorageItemType.Workspace)
            {
                // Filling to a cabinet where AllowFileInWorkspaces setting is false is not allowed
                return Resources.FilingToWorkspaceIsNotAllowed;
            }

            // Only Edit equal to false blocks the folder; a null result from the ?. access does
            // not.
            if (directoryForSaving.ItemType == StorageItemType.Folder && ((Permission)permissionsList)?.Edit == false)
            {
                return Resources.NoAccessToLocation;
            }

            return null;
        }
    }
}
