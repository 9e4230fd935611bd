// Stand-in for WiX DTF's Microsoft.Deployment.WindowsInstaller: the product queries the client makes of Windows Installer.
// Windows Installer is not here, so no product is installed: every query answers with no products.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Deployment.WindowsInstaller
{
    [Flags]
    public enum UserContexts { None = 0, UserManaged = 1, UserUnmanaged = 2, Machine = 4, All = 7 }

    public class ProductInstallation
    {
        public ProductInstallation(string productCode, string userSid = null, UserContexts context = UserContexts.Machine)
        {
            ProductCode = productCode;
            UserSid = userSid;
            Context = context;
        }

        public string ProductCode { get; }
        public string UserSid { get; }
        public UserContexts Context { get; }
        public bool IsElevated => Context == UserContexts.Machine || Context == UserContexts.UserManaged;

        /// <summary>
        /// Always empty here, unlike DTF, which asks Windows Installer for installed products.
        /// </summary>
        public static IEnumerable<ProductInstallation> GetRelatedProducts(string upgradeCode) => Enumerable.Empty<ProductInstallation>();

        public static IEnumerable<ProductInstallation> GetProducts(string productCode, string userSid, UserContexts context) =>
            Enumerable.Empty<ProductInstallation>();
    }
}
