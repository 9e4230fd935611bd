/*
 * Reads and writes user-defined properties on Outlook items, using the Outlook object model
 * alongside a Redemption manager. Initialize must run first: it stores the Outlook application
 * once, under a lock, and passes its session's MAPI object to the redemption manager, which later
 * session requests are delegated to. SetCustomProperty adds, updates or deletes a named property
 * and saves the item only when something changed. GetStringCustomProperty asks Redemption by entry
 * ID first and falls back to the item's UserProperties. COM objects obtained along the way are
 * released in finally blocks.
 */
using ZentaNor.EmailManagement.OutlookUtilities.Logging;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Outlook = Microsoft.Office.Interop.Outlook;
using Redemption;

namespace ZentaNor.EmailManagement.OutlookUtilities
{
    internal sealed partial class OutlookUtilities : IOutlookUtilities
    {
        private readonly IRedemptionManager redemptionManager;
        /// <summary>
        /// Set by the first call to Initialize; later calls leave it unchanged even if they pass a
        /// different application.
        /// </summary>
        private Outlook.Application oomObjectApplication;
        private string mainOutlookAccountEmail;

        public OutlookUtilities(IRedemptionManager redemptionManager)
        {
            this.redemptionManager = redemptionManager;
        }

        /// <summary>
        /// Initialize OutlookUtilities for using it.
        /// </summary>
        /// <param name="application">A reference to an Outlook Application object.</param>
        public void Initialize(Outlook.Application application)
        {
            try
            {
                lock (lockerForInitialization)
                {
                    // Only the first call gets through, and the field is assigned before the
                    // redemption manager is initialized, so if that step throws, later calls will
                    // not retry it.
                    if (oomObjectApplication == null)
                    {
                        oomObjectApplication = application;
                        redemptionManager.Initialize(oomObjectApplication.Session.MAPIOBJECT);
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so the caller gets no sign that
                // initialization failed.
                LogsHelper.Log(ex, TraceEventType.Error);
            }
        }

        /// <summary>
        /// Get Redemption RdoSession for the appropriate Outlook profile.
        /// </summary>
        /// <param name="isRdoSessionForAnotherThread">If true, then RdoSession will be created for another thread, otherwise in the main UI thread.</param>
        /// <returns>Redemption RdoSession instance.</returns>
        public RDOSession GetCurrentOutlookRdoSession(bool isRdoSessionForAnotherThread = true)
        {
            return redemptionManager.GetCurrentOutlookRdoSession(isRdoSessionForAnotherThread);
        }

        /// <summary>
        /// Add custom property to the selected outlook item.
        /// </summary>
        public bool SetCustomProperty(dynamic outlookItem, string name, object value, Outlook.OlUserPropertyType type, bool saveItem = true, bool overrideExistingValue = false, string entryIdFromRdoMail = null)
        {
            // Stays true when the validity or permission checks fail, so false means only that an
            // exception occurred while reading or changing the property.
            var success = true;

            if (AreParametersValid(outlookItem)
                && CanChangeUserProperties(outlookItem, entryIdFromRdoMail))
            {
                Outlook.UserProperties properties = null;
                Outlook.UserProperty userProperty = null;

                try
                {
                    properties = outlookItem.UserProperties;

                    if (properties != null)
                    {
                        userProperty = properties.Find(name);

                        var isChanged = false;

                        // A non-null value creates or updates the property, while null removes it.
                        if (value != null)
                        {
                            if (userProperty == null)
                            {
                                // The final false means the property is not added to the folder's
                                // fields.
                                userProperty = properties.Add(name, type, false);
                                DisablePrint(userProperty);
                            }

                            // For example, if the stored value is 5 and value is 5, nothing is
                            // written unless overrideExistingValue is set; if value is 6, it is
                            // written.
                            isChanged = !userProperty.Value.Equals(value) || overrideExistingValue;

                            if (isChanged)
                            {
                                userProperty.Value = value;
                            }
                        }
                        else
                        {
                            // Deleting counts as a change only if the property existed, but
                            // overrideExistingValue still forces a save when it did not.
                            isChanged = userProperty != null;

                            userProperty?.Delete();

                            isChanged |= overrideExistingValue;
                        }

                        // Items that IsExternalItem reports as external are changed in memory but
                        // never saved here.
                        if (saveItem && isChanged && !IsExternalItem(outlookItem, entryIdFromRdoMail))
                        {
                            outlookItem.Save();
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogsHelper.Log(ex, TraceEventType.Error);
                    success = false;
                }
                finally
                {
                    // Released whether or not an exception occurred, the property first and then
                    // the collection it came from.
                    if (userProperty != null)
                    {
                        Marshal.ReleaseComObject(userProperty);
                    }

                    if (properties != null)
                    {
                        Marshal.ReleaseComObject(properties);
                    }
                }
            }

            return success;
        }

        /// <summary>
        /// Return a custom property string.
        /// </summary>
        public string GetStringCustomProperty(dynamic outlookItem, string propertyName, string entryId = null)
        {
            var message = string.Empty;
            Outlook.UserProperties currentUserProperties = null;
            Outlook.UserProperty userProperty = null;

            if (AreParametersValid(outlookItem))
            {
                // A non-empty result from Redemption is returned without touching the item's
                // UserProperties.
                message = GetCustomPropertyByRedemption(entryId, propertyName);

                if (string.IsNullOrEmpty(message))
                {
                    try
                    {
                        currentUserProperties = outlookItem.UserProperties;
                        userProperty = currentUserProperties?.Find(propertyName, Type.Missing);
                        if (userProperty != null)
                        {
                            // ToString turns a value of any property type into text; if the value
                            // is null, the exception is caught and logged.
                            message = userProperty.Value.ToString();
                        }
                    }
                    catch (Exception ex)
                    {
                        LogsHelper.Log(ex, TraceEventType.Error);
                    }
                    finally
                    {
                        ReleaseComObject(userProperty);
                        ReleaseComObject(currentUserProperties);
                    }
                }
            }

            // An empty string means the item failed validation or no value was found by either
            // route.
            return message;
        }
    }
}
