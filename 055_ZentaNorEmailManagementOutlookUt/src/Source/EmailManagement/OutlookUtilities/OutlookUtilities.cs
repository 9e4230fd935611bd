/*
 * Removes every user property from a late-bound Outlook item and can save it afterwards. Failures
 * are logged instead of thrown, and the UserProperties COM object is released whether or not
 * removal succeeds.
 */
using System;
using System.Diagnostics;
using Microsoft.Office.Interop.Outlook;
using ZentaNor.EmailManagement.OutlookUtilities.Logging;
using Exception = System.Exception;

namespace ZentaNor.EmailManagement.OutlookUtilities
{
    /// <inheritdoc/>
    internal sealed partial class OutlookUtilities : IOutlookUtilities
    {
        /// <inheritdoc/>
        public void ClearCustomProperties(dynamic outlookItem, bool saveItem = false)
        {
            // Both checks must pass, or the item is left untouched.
            if (AreParametersValid(outlookItem) && CanChangeUserProperties(outlookItem))
            {
                UserProperties userProperties = null;
                try
                {
                    userProperties = outlookItem.UserProperties;

                    if (userProperties != null)
                    {
                        // Index 1 is removed repeatedly because the remaining entries shift down
                        // after each removal; with three properties the loop removes three times.
                        while (userProperties.Count != 0)
                        {
                            userProperties.Remove(1);
                        }
                    }

                    if (saveItem)
                    {
                        outlookItem.Save();
                    }
                }
                catch (Exception exception)
                {
                    LogsHelper.Log(exception, TraceEventType.Error);
                }
                finally
                {
                    // This runs in finally so the reference is freed even if removing or saving
                    // throws, and it may still be null here.
                    ReleaseComObject(userProperties);
                }
            }
        }
    }
}
