/*
 * Reads MAPI properties without letting exceptions escape, and finds the SMTP address of the
 * account whose user matches the session's current user. The address is cached in the
 * mainOutlookAccountEmail field shared with the rest of the partial class. Every COM object
 * fetched during the account search is collected and released in a finally block.
 */
using Outlook = Microsoft.Office.Interop.Outlook;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using OutlookApplication = Microsoft.Office.Interop.Outlook.Application;
using ZentaNor.EmailManagement.OutlookUtilities.Logging;
using Marshal = System.Runtime.InteropServices.Marshal;

namespace ZentaNor.EmailManagement.OutlookUtilities
{
    internal sealed partial class OutlookUtilities : IOutlookUtilities
    {
        private static readonly object lockerForInitialization = new object();

        /// <summary>
        /// Logs any exception from GetProperty and returns null instead, so a caller sees null both
        /// for a failed read and for a property whose value is null.
        /// </summary>
        private object GetMapiPropertySafe(Outlook.PropertyAccessor mailPropertyAccessor, string schemaName)
        {
            object value = null;

            try
            {
                value = mailPropertyAccessor.GetProperty(schemaName);
            }
            catch (Exception ex)
            {
                LogsHelper.Log(ex, TraceEventType.Error);
            }

            return value;
        }

        private string GetMainOutlookAccountEmail(OutlookApplication outlookApplication)
        {
            // A cached address is returned at once; an empty or whitespace value counts as not
            // cached, so a lookup that found nothing is repeated on the next call.
            if (!string.IsNullOrWhiteSpace(mainOutlookAccountEmail))
            {
                return mainOutlookAccountEmail;
            }

            // Each object goes into this list as soon as it is fetched, so the finally block
            // releases it even after the early return inside the loop.
            List<object> complexObjectsForRelease = new List<object>();

            try
            {
                Outlook.Recipient mainUser = outlookApplication.Session.CurrentUser;
                complexObjectsForRelease.Add(mainUser);

                Outlook.Accounts accounts = outlookApplication.Session.Accounts;
                complexObjectsForRelease.Add(accounts);

                foreach (var outlookAccount in accounts)
                {
                    complexObjectsForRelease.Add(outlookAccount);

                    Outlook.Account account = outlookAccount as Outlook.Account;
                    Outlook.Recipient currentUser = account.CurrentUser;
                    complexObjectsForRelease.Add(currentUser);

                    // Accounts are matched by an ordinal comparison of the two EntryID strings;
                    // the first matching account's SmtpAddress is cached and returned.
                    if (string.Equals(currentUser.EntryID, mainUser.EntryID))
                    {
                        mainOutlookAccountEmail = account.SmtpAddress;

                        return mainOutlookAccountEmail;
                    }
                }
            }
            catch (Exception ex)
            {
                LogsHelper.Log(ex, TraceEventType.Error);
            }
            finally
            {
                foreach (var complexObject in complexObjectsForRelease)
                {
                    if (complexObject != null && Marshal.IsComObject(complexObject))
                    {
                        Marshal.ReleaseComObject(complexObject);
                    }
                }
            }

            // Reached when no account matches or an exception was logged, and nothing is cached in
            // either case.
            return string.Empty;
        }
    }
}
