/*
 * Reads and removes named user properties on an Outlook item that is passed as an untyped object
 * and used through dynamic dispatch. A read asks the redemption manager by entry ID first. It
 * falls back to the item's UserProperties collection only when that call returns the type's
 * default value. Both methods log and swallow exceptions and release the COM property objects they
 * obtained in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Office.Interop.Outlook;
using ZentaNor.EmailManagement.OutlookUtilities.Logging;
using OutlookUp = Microsoft.Office.Interop.Outlook.UserProperty;

namespace ZentaNor.EmailManagement.OutlookUtilities
{
    internal sealed partial class OutlookUtilities : IOutlookUtilities
    {
        public T GetCustomProperty<T>(object outlookItem, string propertyName, string entryId = null)
        {
            dynamic item = outlookItem;
            T result = default(T);

            UserProperties properties = null;
            OutlookUp userProperty = null;

            if (AreParametersValid(item))
            {
                result = redemptionManager.GetCustomProperty<T>(entryId, propertyName);

                // A default result such as null, 0 or false counts as not found, so a stored value
                // equal to the default also triggers the Outlook lookup.
                if (EqualityComparer<T>.Default.Equals(result, default(T)))
                {
                    try
                    {
                        properties = item.UserProperties;
                        userProperty = properties?.Find(propertyName);

                        if (userProperty?.Value is T variable)
                        {
                            result = variable;
                        }
                        else if (typeof(T) == typeof(String))
                        {
                            // A string request for a non-string value is converted with ToString,
                            // and a missing property yields an empty string rather than null.
                            result = (T)(object)(userProperty?.Value.ToString() ?? string.Empty);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // The exception is logged and not rethrown, so the caller gets default(T).
                        LogsHelper.Log(ex, TraceEventType.Error);
                    }
                    finally
                    {
                        ReleaseComObject(userProperty);
                        ReleaseComObject(properties);
                    }
                }
            }

            return result;
        }

        public bool DeleteCustomProperty(object outlookItem, string name, bool saveItem = true, string entryIdFromRdoMail = null)
        {
            dynamic item = outlookItem;

            if (AreParametersValid(item)
                && CanChangeUserProperties(item, entryIdFromRdoMail))
            {
                UserProperties properties = null;
                OutlookUp userProperty = null;

                try
                {
                    properties = item.UserProperties;

                    if (properties != null)
                    {
                        userProperty = properties.Find(name);

                        if (userProperty != null)
                        {
                            userProperty.Delete();
                        }

                        // A property that was absent still counts as success. The item is saved
                        // only when the caller asks for it and it is not treated as external.
                        if (saveItem && !IsExternalItem(item, entryIdFromRdoMail))
                        {
                            item.Save();
                        }

                        return true;
                    }
                }
                catch (System.Exception ex)
                {
                    LogsHelper.Log(ex, TraceEventType.Error);
                }
                finally
                {
                    ReleaseComObject(userProperty);
                    ReleaseComObject(properties);
                }
            }

            // False means validation failed, the item had no UserProperties collection, or an
            // exception was caught.
            return false;
        }
    }
}
