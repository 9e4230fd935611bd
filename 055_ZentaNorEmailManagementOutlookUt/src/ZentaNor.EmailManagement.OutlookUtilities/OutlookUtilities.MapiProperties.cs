/*
 * Reads and copies MAPI custom properties on Outlook items through each item's PropertyAccessor.
 * GetMapiCustomProperty returns one property, looked up by schema name, as T, or default(T) on
 * failure. CopyMapiCustomProperties reads each named property from a source item and writes the
 * non-empty values to a destination item. Both release their accessors in finally blocks.
 */
using System;
using System.Collections.Generic;
using ZentaNor.EmailManagement.OutlookUtilities.Logging;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace ZentaNor.EmailManagement.OutlookUtilities
{
    internal sealed partial class OutlookUtilities : IOutlookUtilities
    {
        public T GetMapiCustomProperty<T>(dynamic outlookItem, string schemaName, string entryId = null)
        {
            // Stays default(T) if validation fails, the read throws, or the value is not a T and T
            // is not string.
            T result = default(T);
            Outlook.PropertyAccessor pa = null;

            if (AreParametersValid(outlookItem))
            {
                try
                {
                    pa = outlookItem.PropertyAccessor;
                    dynamic customProperty = pa?.GetProperty(schemaName);

                    // A value already of type T is returned as is; otherwise a string request
                    // falls back to ToString, so an int property 42 yields "42".
                    if (customProperty is T agentDirectEmailCustomProperty) result = agentDirectEmailCustomProperty;
                    else if (typeof(T) == typeof(string))
                        result = (T) ((dynamic) customProperty.ToString() ?? string.Empty);
                }
                catch (System.Exception ex)
                {
                    // Errors are logged and swallowed, so callers only see the default result.
                    LogsHelper.Log(ex, System.Diagnostics.TraceEventType.Error);
                }
                finally
                {
                    ReleaseComObject(pa);
                }
            }

            return result;
        }

        public void CopyMapiCustomProperties(dynamic sourceItem, dynamic destinationItem, IEnumerable<string> schemaNames, bool saveItem = true)
        {
            if (AreParametersValid(sourceItem) && AreParametersValid(destinationItem) && CanChangeUserProperties(destinationItem))
            {
                Outlook.PropertyAccessor sourcePropertyAccessor = null;
                Outlook.PropertyAccessor destinationPropertyAccessor = null;

                // With no catch, read or write errors reach the caller after both accessors are
                // released.
                try
                {
                    bool changed = false;

                    sourcePropertyAccessor = sourceItem?.PropertyAccessor;
                    destinationPropertyAccessor = destinationItem?.PropertyAccessor;

                    if (sourcePropertyAccessor != null && destinationPropertyAccessor != null)
                    {
                        foreach (string schemaName in schemaNames)
                        {
                            dynamic propertyValue = GetMapiPropertySafe(sourcePropertyAccessor, schemaName);

                            // Null or empty values are skipped, leaving the destination's value
                            // for that schema name untouched.
                            if (!string.IsNullOrEmpty(propertyValue))
                            {
                                destinationPropertyAccessor.SetProperty(schemaName, propertyValue);
                                changed = true;
                            }
                        }

                        // Saves once, and only if at least one property was set; with saveItem
                        // false the caller must save.
                        if (changed && saveItem) destinationItem.Save();
                    }
                }
                finally
                {
                    ReleaseComObject(sourcePropertyAccessor);
                    ReleaseComObject(destinationPropertyAccessor);
                }
            }
        }
    }
}
