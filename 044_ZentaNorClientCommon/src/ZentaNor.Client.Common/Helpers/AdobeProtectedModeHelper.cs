using System.Linq;
using Microsoft.Win32;
using ZentaNor.Client.Common.Contracts.Interfaces;

namespace ZentaNor.Client.Common.Helpers
{
    /// <summary>
    /// Tells whether Adobe Reader or Acrobat runs in protected mode (the "bProtectedMode" value of one of their installed versions).
    /// </summary>
    public static class AdobeProtectedModeHelper
    {
        private const string ProtectedModeValueName = "bProtectedMode";
        private const string PrivilegedKeyFormat = @"{0}\{1}\Privileged";

        private static readonly string[] AdobeProductPaths =
        {
            @"Software\Adobe\Acrobat Reader",
            @"Software\Adobe\Adobe Acrobat"
        };

        public static bool CheckAnyAdobeProductIsInProtectedMode(IRegistryAdapter adapter)
        {
            return AdobeProductPaths.Any(productPath =>
                (adapter.GetSubKeyNames(RegistryHive.CurrentUser, productPath) ?? new string[0])
                    .Any(version => adapter.GetValue(RegistryHive.CurrentUser, string.Format(PrivilegedKeyFormat, productPath, version), ProtectedModeValueName) == "1"));
        }
    }
}
