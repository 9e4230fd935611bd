/*
 * Creates the local group of service administrators on this machine when it is missing. It looks
 * the group up by SAM account name in the machine context and returns if found, so repeated calls
 * change nothing. Otherwise it saves a new group with the fixed name and description.
 */
using System.DirectoryServices.AccountManagement;

namespace ZentaNor.LDService.Common.Security
{
    public static class PredefinedGroupNames
    {
        /// <summary>
        /// SAM account name used both to look the group up and to create it.
        /// </summary>
        public const string ServiceAdministratorsGroupName = "valsaLia Administrators";

        private const string ServiceAdministratorsGroupDescription = "Members of this group administer the ZentaNor valsaLia service and its dashboard.";

        /// <summary>
        /// Creates the local group of the service administrators unless it exists.
        /// </summary>
        public static void AddServiceAdministratorsGroup()
        {
            using (var context = new PrincipalContext(ContextType.Machine))
            using (var existingGroup = GroupPrincipal.FindByIdentity(context, IdentityType.SamAccountName, ServiceAdministratorsGroupName))
            {
                if (existingGroup != null)
                {
                    return;
                }

                using (var group = new GroupPrincipal(context, ServiceAdministratorsGroupName) { Description = ServiceAdministratorsGroupDescription })
                {
                    group.Save();
                }
            }
        }
    }
}
