/*
 * Writes or deletes a MAPI property on an Outlook item through its PropertyAccessor, saving only
 * when something changed and the item is not external; exceptions are logged and turned into
 * false.
 */
using System;
using System.Diagnostics;
using ZentaNor.EmailManagement.OutlookUtilities.Logging;
using OfficeInterop = Microsoft.Office.Interop.Outlook;

namespace ZentaNor.EmailManagement.OutlookUtilities
{
    internal sealed partial class OutlookUtilities : IOutlookUtilities
    {
        public bool SetMapiCustomProperty(dynamic outlookItem, string schemaName, object value, bool saveItem = true,
            bool overrideExistingValue = false, string entryIdFromRdoMail = null)
        {
            // Stays true when the guards fail or no accessor is returned, so only a thrown
            // exception yields false.
            var result = true;
            if (AreParametersValid(outlookItem) && CanChangeUserProperties(outlookItem, entryIdFromRdoMail))
            {
                OfficeInterop.PropertyAccessor pa = null;
                try
                {
                    pa = outlookItem.PropertyAccessor;
                    if (pa != null)
                    {
                        var changed = false;
                        var oldProperty = GetMapiPropertySafe(pa, schemaName);
                        if (value != null)
                        {
                            //Don't change values that not need to be changed 
                            changed = oldProperty == null || !oldProperty.Equals(value) || overrideExistingValue;

                            // Example: old value 5, new value 5 and no override give changed
                            // false, so neither SetProperty nor Save runs.
                            if (changed)
                                pa.SetProperty(schemaName, value);
                        }
                        else
                        {
                            // A null value means delete; the delete call always runs, but counts
                            // as a change only when a value existed or override is set.
                            changed = oldProperty != null || overrideExistingValue;
                            pa?.DeleteProperty(schemaName);
                        }

                        if (saveItem && changed && !IsExternalItem(outlookItem, entryIdFromRdoMail))
                        {
                            outlookItem.Save();
                        }
                    }
                }
                catch (Exception exc)
                {
                    LogsHelper.Log(exc, TraceEventType.Error);
                    result = false;
                }
                finally
                {
                    // Runs on both success and failure paths; pa may still be null here if reading
                    // the accessor threw.
                    ReleaseComObject(pa);
                }
            }

            return result;
        }
    }
}
