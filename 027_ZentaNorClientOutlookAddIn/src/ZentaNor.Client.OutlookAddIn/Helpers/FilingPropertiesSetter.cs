/*
 * Writes filing metadata onto Outlook items: a text custom property holding the filed location,
 * and a filing indicator tied to a set of cabinet ids. Encrypted documents are skipped. Recently
 * sent items are not written at once but queued. A System.Timers.Timer then polls the queue, looks
 * each item up by entry id and reapplies both writes to it. The queue list, the timer's enabled
 * state and a volatile stop flag are shared between calling threads and the timer thread, and the
 * list and timer start are guarded by one lock object.
 */
using System.Collections.Generic;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.OutlookAddIn.DTO;
using ZentaNor.Client.OutlookAddIn.Interfaces;
using ZentaNor.Client.OutlookAddIn.Properties;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.EmailManagement.FilingIndicator;
using ZentaNor.EmailManagement.OutlookUtilities;
using System;
using System.Linq;
using System.Timers;

namespace ZentaNor.Client.OutlookAddIn.Helpers
{
    public partial class FilingPropertiesSetter : IFilingPropertiesSetter
    {
        /// <summary>
        /// Retry limit per queued item. An item is still processed while its counter is at most
        /// 200, and is removed on the first pass after the counter exceeds it.
        /// </summary>
        private const int AmountOfTimesForFilingPropertiesSetting = 200;
        private const string ExceptionMessageIfNoItemWithSuchEntryId = "Item with such EntryId is not found.";
        /// <summary>
        /// Milliseconds between timer ticks, as System.Timers.Timer measures its Interval.
        /// </summary>
        private const int FilingPropertiesSettingTimerInterval = 100;
        private readonly IExceptionLogger exceptionLogger;
        private readonly IEmailHelper emailHelper;
        private readonly IMarshalWrapper marshalWrapper;
        private readonly IFilingIndicatorManager filingIndicatorManager;
        private readonly IOutlookUtilities outlookUtilities;
        /// <summary>
        /// Guards the queue list and the check-then-start of the timer, so callers and the timer
        /// thread never touch the list at the same time.
        /// </summary>
        private readonly object locker;
        private Timer filingPropertiesSettingTimer;
        private List<FilingPropertiesData> itemsForFilingPropertiesSet;
        /// <summary>
        /// Set without the lock by callers queueing an item and read by the timer loop, hence
        /// volatile so the loop sees the change promptly.
        /// </summary>
        private volatile bool shouldEnumerationBeStopped;
                
        public FilingPropertiesSetter(IExceptionLogger exceptionLogger,
            IEmailHelper emailHelper,
            IMarshalWrapper marshalWrapper,
            IFilingIndicatorManager filingIndicatorManager,
            IOutlookUtilitiesFactory outlookUtilitiesFactory)
        {
            locker = new object();
            itemsForFilingPropertiesSet = new List<FilingPropertiesData>();
            this.exceptionLogger = exceptionLogger;
            this.emailHelper = emailHelper;
            this.marshalWrapper = marshalWrapper;
            this.filingIndicatorManager = filingIndicatorManager;
            outlookUtilities = outlookUtilitiesFactory.OutlookUtilitiesInstance;
            // The timer is only configured here; it first runs when an item is queued.
            SetFilingPropertiesSettingTimer();
        }

        public void SetFilingProperties(FilingPropertiesData filingPropertiesData)
        {
            if (filingPropertiesData.OutlookDocument.IsEncrypted)
                return;

            // Recently sent items go to the timer queue, where each later write fetches the item
            // afresh by its entry id instead of using the document's current message object.
            if (emailHelper.IsRecentlySentItem(filingPropertiesData.OutlookDocument.GetMessageObject()))
            {
                AddOutlookItemForFilingPropertiesSettingCollection(filingPropertiesData);
                return;
            }
            AddFilingLocationToOutlookDocument(filingPropertiesData.OutlookDocument, 
                filingPropertiesData.Location, 
                filingPropertiesData.LocationsMapping);
            UpdateFilingIndicatorForEmail(filingPropertiesData.OutlookDocument, 
                filingPropertiesData.CabinetIds, 
                true);
        }

        public void AddFilingLocationToOutlookDocument(IOutlookDocumentForSaving document, LocationModel location,
            Dictionary<LocationModel, RecentLocationStorageInfo> locationsMapping, dynamic outlookItem = null)
        {
            // Nothing is written unless the location has a mapping entry (its path and name form
            // the property text), the message was already saved to Outlook, and the document is
            // not encrypted.
            if (!locationsMapping.TryGetValue(location, out var locationRecentStorageInfo) || !document.WasMessagePreviouslySavedToOutlook() ||
                document.IsEncrypted)
            {
                return;
            }

            // The caller may pass an item already fetched by entry id; otherwise the document's
            // own message object is used.
            dynamic itemObject = outlookItem != null ? outlookItem : document.GetMessageObject();
            AddFilingLocationToOutlookDocument(itemObject,
                GetFiledLocationInfo(locationRecentStorageInfo.Path, locationRecentStorageInfo.StorageItemInfo.Name));
        }

        public void UpdateFilingIndicatorForEmail(IOutlookDocumentForSaving outlookDocument, List<string> cabinetIds,
            bool filingIndicatorValue, dynamic outlookItem = null)
        {
            if (outlookDocument.IsEncrypted)
                return;

            // Filing indicators apply only to writable message items with at least one cabinet id;
            // an empty list writes nothing.
            if (!outlookDocument.RepresentMessageItem || outlookDocument.IsReadOnly || !cabinetIds.Any())
            {
                return;
            }

            dynamic itemObject = outlookItem != null ? outlookItem : outlookDocument.GetMessageObject();
            filingIndicatorManager.UpdateFilingIndicator(itemObject, filingIndicatorValue,
                cabinetIds, saveItem: true);
        }

        public virtual void AddOutlookItemForFilingPropertiesSettingCollection(FilingPropertiesData filingPropertiesData)
        {
            if (filingPropertiesData != null)
            {
                // Raised before taking the lock so a running timer pass breaks out of its loop and
                // releases the lock, rather than making this caller wait for the whole list.
                shouldEnumerationBeStopped = true;
                lock (locker)
                {
                    itemsForFilingPropertiesSet.Add(filingPropertiesData);
                }

                // Starting the timer also clears the stop flag, so the next pass runs through the
                // list.
                StartFilingPropertiesSettingTimer();
            }
        }

        private void SetFilingProperties(object sender, ElapsedEventArgs e)
        {
            try
            {
                // Stopped despite AutoReset so ticks cannot stack up while a long pass holds the
                // lock; the finally block restarts it.
                StopGfiSettingTimer();
                lock (locker)
                {
                    // The stored list is reversed in place, then a copy is enumerated because
                    // SetFilingPropertiesForItem may remove entries from the stored list.
                    itemsForFilingPropertiesSet.Reverse();
                    foreach (var filingPropertiesData in itemsForFilingPropertiesSet.ToList())
                    {
                        if (shouldEnumerationBeStopped)
                        {
                            break;
                        }

                        SetFilingPropertiesForItem(filingPropertiesData);
                    }
                }
            }
            catch (Exception exception)
            {
                exceptionLogger.Log(exception, true, false);
            }
            finally
            {
                // The timer restarts only if items remain, so it goes idle once every item has
                // exceeded its retry limit and been removed.
                StartFilingPropertiesSettingTimer();
            }
        }

        private void SetFilingPropertiesForItem(FilingPropertiesData filingPropertiesData)
        {
            try
            {
                // An item stays queued after a successful write and is written again on each pass.
                // For example, at counter 200 it is processed once more and becomes 201, and the
                // next pass removes it.
                if (filingPropertiesData.CounterForSettingFilingProperties <= AmountOfTimesForFilingPropertiesSetting)
                {
                    filingPropertiesData.CounterForSettingFilingProperties++;
                    dynamic itemToSetFilingProperties =
                        OutlookApplicationHelper.GetOutlookItemByEntryId(filingPropertiesData.ItemEntryId);
                    if (itemToSetFilingProperties != null)
                    {
                        AddFilingLocationToOutlookDocument(filingPropertiesData.OutlookDocument,
                            filingPropertiesData.Location,
                            filingPropertiesData.LocationsMapping,
                            itemToSetFilingProperties);
                        UpdateFilingIndicatorForEmail(filingPropertiesData.OutlookDocument,
                            filingPropertiesData.CabinetIds, true, itemToSetFilingProperties);
                    }
                    else
                    {
                        exceptionLogger.Log(new Exception(ExceptionMessageIfNoItemWithSuchEntryId), true, false);
                    }
                }
                else
                {
                    // Runs under the lock held by the timer handler, which is enumerating a copy,
                    // so this removal is allowed.
                    itemsForFilingPropertiesSet.Remove(filingPropertiesData);
                }
            }
            catch (Exception exception)
            {
                // Caught per item so one failing item does not stop the rest of the pass.
                exceptionLogger.Log(exception, true, false);
            }
        }

        private void SetFilingPropertiesSettingTimer()
        {
            filingPropertiesSettingTimer = new Timer();
            filingPropertiesSettingTimer.Elapsed += SetFilingProperties;
            filingPropertiesSettingTimer.AutoReset = true;
            filingPropertiesSettingTimer.Interval = FilingPropertiesSettingTimerInterval;
        }

        private void StartFilingPropertiesSettingTimer()
        {
            lock (locker)
            {
                if (!filingPropertiesSettingTimer.Enabled && itemsForFilingPropertiesSet.Any())
                {
                    shouldEnumerationBeStopped = false;
                    filingPropertiesSettingTimer.Start();
                }
            }
        }

        private void StopGfiSettingTimer()
        {
            filingPropertiesSettingTimer.Stop();
        }

        private string GetFiledLocationInfo(string fullPaht, string locationName)
        {
            // Drops one element from the stored full path to get the folder the item was filed
            // into.
            var filedLocationFolderPath = PathGeneratorHelper.RemovePathElements(fullPaht, 1, true, true);

            // An empty or whitespace folder path is shown as the localized "path unavailable"
            // caption instead.
            if (string.IsNullOrWhiteSpace(filedLocationFolderPath))
                filedLocationFolderPath = Presentation.Properties.Resources.PathUnavailableCaption;

            // The format resource receives the location name first and the folder path second.
            return string.Format(Resources.FiledLocationFormat, locationName, filedLocationFolderPath);
        }

        private void AddFilingLocationToOutlookDocument(dynamic messageObject, string filedLocationInfo)
        {
            if (messageObject == null)
            {
                return;
            }

            // Stored as a text user property named NdLocation, replacing any earlier value and
            // saving the item, so the latest filing overwrites older ones.
            outlookUtilities.SetCustomProperty(messageObject, 
                "NdLocation", 
                filedLocationInfo, 
                Microsoft.Office.Interop.Outlook.OlUserPropertyType.olText, 
                saveItem: true,
                overrideExistingValue: true);
        }
    }
}
