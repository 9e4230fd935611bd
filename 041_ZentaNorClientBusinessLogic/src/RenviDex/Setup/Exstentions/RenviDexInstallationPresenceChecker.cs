/*
 * Reports whether any product tied to a fixed Windows Installer upgrade code is installed per
 * machine or for the current user. Each public check first lists the related products for that
 * upgrade code, then asks the installer about each product code in one installation context. It
 * logs every installation it finds through the injected callback and returns true if there was at
 * least one. Any exception is logged and turned into false, so a failed query looks the same as
 * "not installed".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using Microsoft.Deployment.WindowsInstaller;

namespace ZentaNor.Setup.Extentions
{
    public class RenviDexInstallationPresenceChecker
    {
        private readonly Action<string> logAction;
        /// <summary>
        /// The upgrade code links every product version in the family, so querying by it finds
        /// installs whatever their individual product codes are.
        /// </summary>
        private const string RENVIDEX_UPGRADE_CODE = "{4F4B8AD6-D62D-4FA2-928B-9C17ACA3823D}";

        public RenviDexInstallationPresenceChecker(Action<string> logAction)
        {
            this.logAction = logAction;
        }

        public bool IsRenviDexInstalledForAllUsers()
        {
            try
            {
                // The user SID is null here because machine-context installations are not owned by
                // any user. The query is deferred, so it runs when LogProducts walks it and again
                // in Any().
                IEnumerable<ProductInstallation> productInstallations = ProductInstallation.GetRelatedProducts(RENVIDEX_UPGRADE_CODE)
                    .SelectMany(
                    productInstallation =>
                        ProductInstallation.GetProducts(productInstallation.ProductCode, null, UserContexts.Machine));
                LogProducts("IsRenviDexInstalledForAllUsers", productInstallations);
                return productInstallations.Any();
            }
            catch (Exception exception)
            {
                logAction($"IsRenviDexInstalledForAllUsers crashed with exception: {exception.Message}");
                return false;
            }
        }

        private static string GetCurrentUserSid()
        {
            // Gives the SID in its string form, which is what GetProducts expects for a per-user
            // query.
            return WindowsIdentity.GetCurrent().User.ToString();
        }

        public bool IsRenviDexInstalledForCurrentUser()
        {
            try
            {
                IEnumerable<ProductInstallation> relatedProducts = ProductInstallation.GetRelatedProducts(RENVIDEX_UPGRADE_CODE);
                string currentUserSid = GetCurrentUserSid();
                // Both managed and unmanaged per-user contexts are queried, so a per-user install
                // counts in either form.
                IEnumerable<ProductInstallation> productInstallations = relatedProducts.SelectMany(
                    productInstallation =>
                        ProductInstallation.GetProducts(productInstallation.ProductCode, currentUserSid, UserContexts.UserManaged | UserContexts.UserUnmanaged));

                LogProducts("IsRenviDexInstalledForCurrentUser", productInstallations);
                return productInstallations.Any();
            }
            catch (Exception exception)
            {
                logAction($"IsRenviDexInstalledForCurrentUser crashed with exception: {exception.Message}");
                return false;
            }
        }

        private void LogProducts(string method, IEnumerable<ProductInstallation> productInstallations)
        {
            // Nothing is logged when the sequence is empty.
            foreach (var productInstallation in productInstallations)
            {
                logAction($"{method} found product code {productInstallation.ProductCode}, sid {productInstallation.UserSid}, context {productInstallation.Context}, IsElevated {productInstallation.IsElevated}");
            }
        }
    }
}
