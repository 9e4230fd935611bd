/*
 * Uses the Windows Installer API to detect whether the product identified by the upgrade code
 * constant is installed per machine. Related products for the upgrade code are expanded into their
 * machine-context installations, each is logged, and any match means installed. Any failure is
 * logged and reported as not installed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Deployment.WindowsInstaller;

namespace ZentaNor.Client.BusinessLogic
{
    public class RenviDexInstallationPresenceChecker
    {
        private const string RenviDexUpgrageCode = "{4F4B8AD6-D62D-4FA2-928B-9C17ACA3823D}";
        private readonly Action<string> logAction;

        public RenviDexInstallationPresenceChecker(Action<string> logAction)
        {
            this.logAction = logAction;
        }

        public bool IsRenviDexInstalledForAllUsers()
        {
            try
            {
                // The SelectMany is deferred, so the installer queries run when LogProducts
                // enumerates and again for Any(); both happen inside the try.
                var installations = ProductInstallation.GetRelatedProducts(RenviDexUpgrageCode).SelectMany(productInstallation =>
                    ProductInstallation.GetProducts(productInstallation.ProductCode, null, UserContexts.Machine));
                LogProducts(nameof(IsRenviDexInstalledForAllUsers), installations);

                return installations.Any();
            }
            catch (Exception ex)
            {
                logAction($"{nameof(IsRenviDexInstalledForAllUsers)} crashed with exception: {ex.Message}");
                return false;
            }
        }

        private void LogProducts(string method, IEnumerable<ProductInstallation> productInstallations)
        {
            foreach (var productInstallation in productInstallations)
            {
                logAction($"{method} found product code {productInstallation.ProductCode}, sid {productInstallation.UserSid}, context {productInstallation.Context}, IsElevated {productInstallation.IsElevated}");
            }
        }
    }
}
