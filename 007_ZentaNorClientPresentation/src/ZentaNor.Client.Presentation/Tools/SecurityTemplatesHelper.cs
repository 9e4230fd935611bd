/*
 * Builds a one-entry permission list that grants a single user view, edit, share and administer
 * rights, and wraps it in a template named from the resources.
 */
using System.Collections.Generic;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Rest.Contracts.Models.V1;
using NdSecurityTemplate = ZentaNor.Rest.Client.DTO.NdSecurityTemplate;

namespace ZentaNor.Client.Presentation.Tools
{
    /// <summary>
    /// The "private" access a document can be saved with: the current user alone, with every right.
    /// </summary>
    public static class SecurityTemplatesHelper
    {
        public static NdDocumentPermission GetPrivateAccessNdPermisions(string userId, string userDisplayName)
        {
            return new NdDocumentPermission
            {
                User = userId,
                Name = userDisplayName,
                View = true,
                Edit = true,
                Share = true,
                Administer = true
            };
        }

        public static NdSecurityTemplate GetPrivateAccessTemplate(string userId, string userDisplayName)
        {
            // With no user ID there is no one to grant access to, so null is returned instead of a
            // template with an empty entry; callers must handle null.
            if (string.IsNullOrEmpty(userId))
            {
                return null;
            }

            // Each call makes a new list, so changing one template's permissions does not touch
            // another's.
            return new NdSecurityTemplate
            {
                Name = Resources.PrivateAccessSecurityTemplateName,
                Permissions = new List<NdDocumentPermission> { GetPrivateAccessNdPermisions(userId, userDisplayName) }
            };
        }
    }
}
