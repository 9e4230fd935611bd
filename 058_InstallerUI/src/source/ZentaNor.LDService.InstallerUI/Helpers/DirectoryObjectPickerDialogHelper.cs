/*
 * Prepares an Active Directory object picker before it is shown. It always requests the objectSid
 * attribute. On a domain-joined machine lookup starts in the enterprise domain; otherwise it
 * starts on the local computer with the domain controller check skipped.
 */
namespace ZentaNor.LDService.InstallerUI.Helpers
{
    using Tulpep.ActiveDirectoryObjectPicker;

    internal static class DirectoryObjectPickerDialogHelper
    {
        private const string ActiveDirectoryObjectSidAttributeName = "objectSid";

        public static void InitializeDirectoryObjectPickerDialog(DirectoryObjectPickerDialog picker)
        {
            picker.AttributesToFetch.Add(ActiveDirectoryObjectSidAttributeName);

            if(!NativeMethods.IsInDomain())
            {
                picker.SkipDomainControllerCheck = true;
                picker.DefaultLocations = Locations.LocalComputer;
                return;
            }

            picker.DefaultLocations = Locations.EnterpriseDomain;
        }
    }
}
