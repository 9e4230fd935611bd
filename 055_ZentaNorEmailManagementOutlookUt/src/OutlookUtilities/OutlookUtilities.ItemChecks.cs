/*
 * Checks Outlook items that arrive as dynamic COM objects: whether the item is of a supported
 * kind, whether it has been sent, whether it has no entry ID yet, and whether its content-class
 * property marks it as rights-protected. Several checks catch any exception, log it and return
 * false or null rather than throw. AreParametersValid throws only when the item kind is definitely
 * unsupported. Other helpers read recipients, clear a flag bit on a user property, read a custom
 * string property through redemptionManager and release COM wrappers.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using ZentaNor.EmailManagement.OutlookUtilities.Logging;
using Microsoft.Office.Interop.Outlook;
using System.Reflection;
using System.Runtime.InteropServices;

namespace ZentaNor.EmailManagement.OutlookUtilities
{
    internal sealed partial class OutlookUtilities : IOutlookUtilities
    {
        /// <summary>
        /// Checks the content-class MAPI property of the item to tell whether it is a regular (not rights-protected) item.
        /// </summary>
        private bool IsVaultPidNameMapiPropertyPresent(dynamic outlookItem)
        {
            bool result = false;
            PropertyAccessor propertyAccessor = null;

            try
            {
                // The accessor is assigned before any branch so that the finally block can release
                // it, whichever branch runs or throws.
                propertyAccessor = outlookItem.PropertyAccessor;

                if (outlookItem is SharingItem)
                {
                    // For sharing items, any value other than "Sharing" in any casing gives true.
                    // This includes a non-string value, which the as cast turns into null.
                    result = !string.Equals(
                        propertyAccessor.GetProperty("http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/content-class/0x0000001F") as string
                        , "Sharing"
                        , StringComparison.OrdinalIgnoreCase);
                }
                else if (outlookItem is MeetingItem)
                {
                    dynamic contentClass = propertyAccessor.GetProperty("http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/content-class/0x0000001F");
                    // For meeting items, an empty or whitespace content class gives false. Any
                    // other value gives true unless it equals "rpmsg.message", ignoring case.
                    result = !String.IsNullOrWhiteSpace(contentClass) && !string.Equals(contentClass as string, "rpmsg.message", StringComparison.OrdinalIgnoreCase);
                }
                else
                {
                    dynamic contentClass = propertyAccessor.GetProperty("http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/content-class/0x0000001F");
                    // For all other item kinds a substring match is used, so any value containing
                    // "rpmsg.message" in any casing gives false. A null value throws here and also
                    // ends as false through the catch.
                    result = !contentClass.ToLower().Contains("rpmsg.message");
                }
            }
            catch (Exception outE)
            {
                LogsHelper.Log(outE, TraceEventType.Information); // These properties may legitimately not exist
                result = false;
            }
            finally
            {
                if (propertyAccessor != null)
                {
                    // Only the accessor read at the start is released here, not the item itself.
                    Marshal.ReleaseComObject(propertyAccessor);
                }
            }
            return result;
        }

        private bool IsExternalItem(dynamic outlookItem, string entryId)
        {
            // The entry ID is read from the item only when the caller passed none.
            if (string.IsNullOrEmpty(entryId))
            {
                entryId = outlookItem?.EntryID;
            }

            // An item counts as external only when it still has no entry ID and its Sent flag is
            // true.
            return IsNewItem(entryId) && IsOutlookItemSent(outlookItem);
        }

        private bool IsNewItem(string entryId)
        {
            return string.IsNullOrEmpty(entryId);
        }

        private void DisablePrint(Microsoft.Office.Interop.Outlook.UserProperty userProperty)
        {
            try
            {
                Type userPropType = userProperty.GetType();

                // The value is read by late binding through a dispatch ID and parsed from its
                // string form. A value that does not parse throws and is only logged.
                long nNewPropsFlags = long.Parse(userPropType.InvokeMember(
                    "[DispID=107]", BindingFlags.GetProperty, null, userProperty, null).ToString());

                // Disable printing but not extracting.
                nNewPropsFlags &= ~4;

                // The masked value is written back. For example, a read value of 7 becomes 3, and
                // a value of 3 stays 3.
                userPropType.InvokeMember(
                    "[DispID=107]", BindingFlags.SetProperty, null, userProperty,
                    new object[] { nNewPropsFlags });
            }
            catch (Exception outE)
            {
                LogsHelper.Log(outE, TraceEventType.Error);
            }
        }

        private bool AreParametersValid(dynamic outlookItem)
        {
            bool rc = false;
            // The pattern fails when the support check returned null because its type tests threw.
            // In that case rc stays false and nothing is thrown.
            if (CheckOutlookItemSupport(outlookItem) is bool hasValue)
            {
                rc = hasValue;
                if (!rc)
                {
                    throw new Exception("Unsupported input parameter: Outlook item type.");
                }
            }
            return rc;
        }

        private bool? CheckOutlookItemSupport(dynamic outlookItem)
        {
            bool? result = null;
            try
            {
                // A null item gives false, not null. A null result comes only from the catch.
                result = ((bool?)(outlookItem != null && (outlookItem is MailItem ||
                              outlookItem is MeetingItem ||
                              outlookItem is ReportItem ||
                              outlookItem is AppointmentItem ||
                              outlookItem is SharingItem)));
            }
            catch (Exception outE)
            {
                LogsHelper.Log(outE, TraceEventType.Error);
            }

            return result;
        }

        private bool IsOutlookItemSent(dynamic outlookItem)
        {
            bool result = false;
            try
            {
                // An item without a Sent member throws a binder exception, which is logged, and
                // false is returned.
                result = outlookItem.Sent;
            }
            catch (Exception outE)
            {
                LogsHelper.Log(outE, TraceEventType.Information);
            }

            return result;
        }

        /// <summary>
        /// Returns the recipients of the given Outlook item.
        /// </summary>
        /// <param name="outlookItem">The Outlook item.</param>
        /// <returns>null or Recipients COM object.</returns>
        private dynamic GetRecipientsByProperty(dynamic outlookItem)
        {
            try
            {
                // Null is returned only when reading Recipients throws.
                return outlookItem.Recipients;
            }
            catch (Exception outE)
            {
                LogsHelper.Log(outE, TraceEventType.Error);
            }

            return null;
        }

        private string GetCustomPropertyByRedemption(string entryId, string propertyName)
        {
            // There is no exception handling here, so any failure from redemptionManager reaches
            // the caller.
            return redemptionManager.GetStringCustomProperty(entryId, propertyName);
        }

        private void ReleaseComObject(object comObject)
        {
            // Null and non-COM values are skipped, so any object can be passed.
            if (comObject != null && Marshal.IsComObject(comObject))
            {
                Marshal.ReleaseComObject(comObject);
            }
        }
    }
}
