/*
 * Deletes a named MAPI property from an Outlook item and looks up an item's message ID. Both
 * methods first validate the item, and the deletion also requires that user properties can be
 * changed.
 */
using System;
using System.Diagnostics;
using Microsoft.CSharp.RuntimeBinder;
using Microsoft.Office.Interop.Outlook;
using ZentaNor.EmailManagement.OutlookUtilities.Logging;
using RedemptionDotNET.RedemptionDotNETEx;
using RedemptionDotNET.RedemptionDotNETEx.Wrappers;

namespace ZentaNor.EmailManagement.OutlookUtilities
{
    internal sealed partial class OutlookUtilities: IOutlookUtilities
    {
        public bool DeleteMapiCustomProperty(dynamic outlookItem, string schemaName, bool saveItem = true, string entryIdFromRdoMail = null)
        {
            if (AreParametersValid(outlookItem) && CanChangeUserProperties(outlookItem, entryIdFromRdoMail))
            {
                // Declared outside the try so that the finally block can release the accessor even
                // when DeleteProperty throws.
                PropertyAccessor propertyAccessor = null;
                try
                {
                    propertyAccessor = outlookItem.PropertyAccessor;
                    if (propertyAccessor != null)
                    {
                        propertyAccessor.DeleteProperty(schemaName);
                        // True is returned even when no save happens, either because saveItem is
                        // false or because the item counts as external.
                        if (saveItem && !IsExternalItem(outlookItem, entryIdFromRdoMail))
                        {
                            outlookItem.Save();
                        }
                        return true;
                    }
                }
                catch (System.Exception ex)
                {
                    // Exceptions are logged and swallowed, so callers see false.
                    LogsHelper.Log(ex, TraceEventType.Error);
                }
                finally
                {
                    ReleaseComObject(propertyAccessor);
                }
            }
            return false;
        }
        /// <summary>
        /// Tries the "Message-ID:" header first, then Redemption, then the forced connection with
        /// attemptMaxCounter. The first non-null result is returned, and an invalid item yields an
        /// empty string.
        /// </summary>
        public string GetMessageId(dynamic outlookItem, int attemptMaxCounter = 100) =>
            AreParametersValid(outlookItem)
                ? GetMessageIdByHeader(outlookItem.PropertyAccessor, "Message-ID:") ?? GetMessageIdByRedemption(outlookItem) ??
                  GetMessageIdByForcingConnectionToExchangeServer(outlookItem, attemptMaxCounter)
                : string.Empty;
    }
}
