/*
 * Finds the SMTP address of the first Outlook account whose delivery store ID matches the given
 * one, ignoring case; returns null when no account matches.
 */
using System;
using Microsoft.Office.Interop.Outlook;
using ZentaNor.ndMail.Common.ContainerInjection;

namespace ZentaNor.LorsaZa.OutlookAddIn
{
    public class OutlookApplicationService : Interfaces.IOutlookApplicationService
    {
        public string GetOutlookAccountEmailAddress(string storeId)
        {
            foreach (Account account in OutlookApplication.Current.Session.Accounts)
            {
                // A null storeId matches an account that has no delivery store.
                if (string.Equals(account.DeliveryStore?.StoreID, storeId, StringComparison.OrdinalIgnoreCase))
                {
                    return account.SmtpAddress;
                }
            }

            return null;
        }
    }
}
