using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Outlook;
using ZentaNor.EmailManagement.OutlookUtilities;

namespace ZentaNor.EmailManagement.FilingIndicator
{
    /// <summary>
    /// Provides filing indicator management-related functionality
    /// </summary>
    public partial class FilingIndicatorManager : IFilingIndicatorManager
    {
        #region Private members declarations
        /// <summary>
        /// Performs security-related actions
        /// </summary>
        private readonly ISecurityProvider securityProvider = new SecurityProvider();

        /// <summary>
        /// Reads and writes the custom properties of Outlook items
        /// </summary>
        private IOutlookUtilities outlookUtilities;
        #endregion

        #region Public methods
        /// <summary>
        /// Initializes the engine that manages filing indicator
        /// </summary>
        /// <param name="application">Instance of an Outlook application</param>
        public void Initialize(Microsoft.Office.Interop.Outlook.Application application)
        {
            // Either Initialize overload must run before UpdateFilingIndicator. Otherwise
            // outlookUtilities is null and every call fails through the exception path.
            IOutlookUtilitiesFactory factory = new OutlookUtilitiesFactory();

            outlookUtilities = factory.OutlookUtilitiesInstance;
            outlookUtilities.Initialize(application);
        }

        /// <summary>
        /// Initializes the engine that manages filing indicator
        /// </summary>
        /// <param name="outlookUtilities">Implementation of OutlookUtilities</param>
        public void Initialize(IOutlookUtilities outlookUtilities)
        {
            // This overload injects an existing implementation, and Initialize(application) is not
            // called on it here.
            this.outlookUtilities = outlookUtilities;
        }

        /// <summary>
        /// Updates filing indicator of the Outlook item and sets or resets it
        /// </summary>
        /// <param name="outlookItem">Instance of an Outlook item</param>
        /// <param name="filingIndicatorValue">The value of filing indicator to be set 
        /// (true by default to set to "True" or false to set to "False")</param>
        /// <param name="cabinetIds">Cabinet IDs list that user used as destinations 
        /// where the item was saved</param>
        /// <param name="saveItem">Determines whether item should be saved after updating</param>
        /// <param name="entryId">Only is applicable when input outlookItem has ReportItem type.
        /// Account-specific hexadecimal entry identifier for mail stored on an RDO Report item.</param>
        public OperationResult UpdateFilingIndicator(
            object outlookItem, bool filingIndicatorValue, List<string> cabinetIds,
            bool saveItem, string entryId = null)
        {
            bool result = true;
            System.Exception exception = null;

            try
            {
                // The object is passed on as dynamic, so the property calls below are bound at run
                // time. Any exception, including the input checks, ends up in the returned
                // OperationResult.
                result = UpdateFilingIndicatorUnsafe(outlookItem, filingIndicatorValue, cabinetIds, saveItem, entryId);
            }
            catch (System.Exception ex)
            {
                result = false;
                exception = ex;
            }

            // This method never throws, so callers must check Result and Exception.
            return new OperationResult { Result = result, Exception = exception };
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Same as UpdateFilingIndicator but without exception processing.
        /// Called from within UpdateFilingIndicator
        /// </summary>
        private bool UpdateFilingIndicatorUnsafe(
            dynamic outlookItem, bool filingIndicatorValue, List<string> cabinetIds,
            bool saveItem, string entryId = null)
        {
            // This stays true when no write is needed, for example a reset request on an item with
            // no cabinets and no "True" indicator.
            bool result = true;

            // Only MailItem, AppointmentItem, MeetingItem, ReportItem or SharingItem types are supported
            if (CheckInputParameters(outlookItem, cabinetIds))
            {
                // Setting FilingIndicator comes before writing GFICollection. Because &&
                // short-circuits, the cabinets are not written when the indicator update returns
                // false.
                if (filingIndicatorValue == true)
                {
                    // first, we should update "FilingIndicator" property to indicate that the item has been filed
                    dynamic filingIndicatorResult =
                        UpdateFilingIndicatorCustomProperty(outlookItem, filingIndicatorValue, saveItem, entryId);

                    // second we should process additional filing indicator "GFICollection" property
                    // where cabinet IDs are to be kept (it requires few steps)
                    result = filingIndicatorResult && 
                             UpdateCabinetsCustomProperty(outlookItem, cabinetIds, saveItem, filingIndicatorValue, entryId);
                }
                else
                {
                    // first of all it is to be checked that workspaces are defined in the item.
                    // if there are any workspaces, user shouldn't not be able to reset filing indicator,
                    // because item is filed anyway
                    if (AreAnyCabinetsExist(outlookItem))
                    {
                        // if there are any workspaces defined, the cabinets are removed from the list;
                        // FilingIndicator is reset only when no cabinets remain in the list
                        List<string> cabinetsList = PrepareCabinetsListValue(outlookItem, cabinetIds, filingIndicatorValue);
                        // Some cabinets are still listed after removal, so the item counts as
                        // filed. Only GFICollection is rewritten and FilingIndicator keeps its
                        // value.
                        if (cabinetsList.Any())
                        {
                            result = SetCabinetsCustomProperty(outlookItem, cabinetsList, saveItem, entryId);
                        }
                        else
                        {
                            // Passing null rather than false is how the indicator is reset on this
                            // path.
                            dynamic filingIndicatorResult =
                                UpdateFilingIndicatorCustomProperty(outlookItem, null, saveItem, entryId);
                            // Joining an empty list stores "", which AreAnyCabinetsExist reads as
                            // no cabinets. It is written only if the indicator reset returned
                            // true.
                            result = filingIndicatorResult &&
                                     SetCabinetsCustomProperty(outlookItem, new List<string>(), saveItem, entryId);
                        }
                    }
                    else
                    {
                        // when there are no cabinets defined, FilingIndicator should be updated only if it's not "False"
                        if (IsFilingIndicatorAlreadySet(outlookItem))
                        {
                            // if filing indicator is "true" and no cabinets are defined, filing indicator is reset
                            result = UpdateFilingIndicatorCustomProperty(outlookItem, null, saveItem, entryId);
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Checks if input parameters are valid
        /// </summary>
        /// <param name="outlookItem">Instance of an Outlook item</param>
        /// <param name="cabinetIds">Cabinet IDs list that user used as destinations 
        /// where the item was saved</param>
        private bool CheckInputParameters(dynamic outlookItem, List<string> cabinetIds)
        {
            // This method either returns true or throws, so callers never see false from it.
            bool result = true;
            if (!CheckOutlookItemSupport(outlookItem))
            {
                throw new System.Exception("Unsupported input parameter: Outlook item type.");
            }
            else
            {
                // A null list makes Any() throw, and an empty list throws here. Both are caught by
                // UpdateFilingIndicator and reported as Result = false.
                if (!cabinetIds.Any())
                {
                    throw new System.Exception("Unsupported input parameter: Empty cabinets list.");
                }
            }

            return result;
        }

        /// <summary>
        /// Checks if input parameter outlookItem has supported type
        /// </summary>
        /// <param name="outlookItem">Instance of an Outlook item</param>
        private bool CheckOutlookItemSupport(dynamic outlookItem)
        {
            // Any other item type makes CheckInputParameters throw.
            return outlookItem is Microsoft.Office.Interop.Outlook.MailItem
                || outlookItem is Microsoft.Office.Interop.Outlook.MeetingItem
                || outlookItem is Microsoft.Office.Interop.Outlook.ReportItem
                || outlookItem is Microsoft.Office.Interop.Outlook.AppointmentItem
                || outlookItem is Microsoft.Office.Interop.Outlook.SharingItem;
        }

        /// <summary>
        /// Checks if "FilingIndicator" is already set to "True"
        /// </summary>
        /// <param name="outlookItem">Instance of an Outlook item</param>
        private bool IsFilingIndicatorAlreadySet(dynamic outlookItem)
        {
            dynamic filingIndicatorValue =
                outlookUtilities.GetStringCustomProperty(outlookItem, "FilingIndicator");

            // This is an exact, case-sensitive match on "True". A missing property or any other
            // text counts as not set.
            return (filingIndicatorValue == "True");
        }

        /// <summary>
        /// Checks if item was filed in any cabinets.
        /// Availability of "GFICollection" property means that item was filed in some cabinet(s)
        /// </summary>
        /// <param name="outlookItem">Instance of an Outlook item</param>
        private bool AreAnyCabinetsExist(dynamic outlookItem)
        {
            // A missing or empty property means the item is in no cabinet.
            string cabinetsList = outlookUtilities.GetStringCustomProperty(outlookItem, "GFICollection");
            return !string.IsNullOrEmpty(cabinetsList);
        }

        /// <summary>
        /// Updates filing indicator and sets its value.
        /// Updated item is not going to be saved if saveItem parameter is set to false
        /// </summary>
        /// <param name="outlookItem">Instance of an Outlook item</param>
        /// <param name="filingIndicatorValue">The value of filing indicator to be set 
        /// (true by default to set to "True" or false to set to "False")</param>
        /// <param name="saveItem">Determines whether item should be saved after updating</param>
        /// <param name="entryId">Only is applicable when input outlookItem has ReportItem type.
        /// Account-specific hexadecimal entry identifier for mail stored on an RDO Report item.</param>
        private bool UpdateFilingIndicatorCustomProperty(
            dynamic outlookItem, bool? filingIndicatorValue, bool saveItem, string entryId = null)
        {
            // The nullable value allows null to be passed when the indicator is reset.
            return outlookUtilities.SetCustomProperty(outlookItem, "FilingIndicator", filingIndicatorValue,
                OlUserPropertyType.olYesNo, saveItem, entryIdFromRdoMail: entryId);
        }

        /// <summary>
        /// Adds cabinet IDs to existing "GFICollection" property of the input outlook item
        /// </summary>
        /// <param name="outlookItem">Instance of an Outlook item</param>
        /// <param name="cabinetIds">Cabinet IDs list</param>
        /// <param name="filingIndicatorValue">Defines whether cabinets should be added or removed from existing list</param>
        /// <param name="saveItem">Determines whether item should be saved after updating</param>
        /// <param name="entryId">Only is applicable when input outlookItem has ReportItem type.
        /// Account-specific hexadecimal entry identifier for mail stored on an RDO Report item.</param>
        private bool UpdateCabinetsCustomProperty
            (dynamic outlookItem, List<string> cabinetIds, bool saveItem, 
                bool filingIndicatorValue, string entryId = null)
        {
            // The stored list is merged with the hashed input before it is written back.
            dynamic cabinetsList = PrepareCabinetsListValue(outlookItem, cabinetIds, filingIndicatorValue);
            return SetCabinetsCustomProperty(outlookItem, cabinetsList, saveItem, entryId);
        }

        /// <summary>
        /// Sets cabinet IDs to "GFICollection" property of the input outlook item
        /// </summary>
        /// <param name="outlookItem">Instance of an Outlook item</param>
        /// <param name="cabinetsList">Hashed cabinet IDs list 
        /// that should be set to existing list</param>
        /// <param name="saveItem">Determines whether item should be saved after updating</param>
        /// <param name="entryId">Only is applicable when input outlookItem has ReportItem type.
        /// Account-specific hexadecimal entry identifier for mail stored on an RDO Report item.</param>
        private bool SetCabinetsCustomProperty(
            dynamic outlookItem, List<string> cabinetsList, bool saveItem, string entryId = null)
        {
            // For example, ["h1", "h2"] becomes "h1|h2", and an empty list becomes "".
            // PrepareCabinetsListValue splits on the same character.
            string hashedValue = string.Join("|", cabinetsList);
            return outlookUtilities.SetCustomProperty(outlookItem, "GFICollection", hashedValue, OlUserPropertyType.olText, saveItem, entryIdFromRdoMail: entryId);
        }

        /// <summary>
        /// Hashes cabinet IDs,
        /// retrieves existing cabinets list value
        /// and add or remove updated cabinets to/from the list
        /// </summary>
        /// <param name="outlookItem">Instance of an Outlook item</param>
        /// <param name="cabinetIds">Cabinet IDs list</param>
        /// <param name="filingIndicatorValue">Defines whether cabinets should be added or removed from existing list</param>
        /// <returns>List of hashed cabinet IDs</returns>
        private List<string> PrepareCabinetsListValue
            (dynamic outlookItem, List<string> cabinetIds, bool filingIndicatorValue)
        {
            // hash cabinet IDs
            List<string> hashedList = securityProvider.GetSha512HashCollection(cabinetIds).ToList();

            // get existing cabinets value and provide updated list value
            List<string> hashedCabinetsListFromItem = hashedList;
            // With no stored list, the freshly hashed input is returned unchanged, duplicates
            // included. On the removal path this branch is not reached, because
            // AreAnyCabinetsExist was checked first.
            string cabinetsList = outlookUtilities.GetStringCustomProperty(outlookItem, "GFICollection");
            if (!string.IsNullOrEmpty(cabinetsList))
            {
                // Split keeps empty entries, so "h1||h2" yields three items. The separator must
                // match the one used by SetCabinetsCustomProperty.
                hashedCabinetsListFromItem = cabinetsList.Split('|').ToList();
                UpdateHashedCabinetsListFromItem(hashedCabinetsListFromItem, filingIndicatorValue, hashedList);
            }

            return hashedCabinetsListFromItem;
        }

        /// <summary>
        /// Updates hashedCabinetsListFromItem by adding or removing cabinets from hashedList
        /// </summary>
        /// <param name="hashedCabinetsListFromItem">Existing hashed cabinet IDs list</param>
        /// <param name="filingIndicatorValue">Defines whether new cabinets (hashedList) should be added or removed</param>
        /// <param name="hashedList">Hashed cabinet IDs list</param>
        private void UpdateHashedCabinetsListFromItem(List<string> hashedCabinetsListFromItem, bool filingIndicatorValue, List<string> hashedList)
        {
            if (filingIndicatorValue == true)
            {
                foreach (string cabinetId in hashedList)
                {
                    // Stored entries keep their order and new ones are appended without
                    // duplicates. For example, [h1, h2] plus [h2, h3] gives [h1, h2, h3].
                    if (!hashedCabinetsListFromItem.Contains(cabinetId))
                    {
                        hashedCabinetsListFromItem.Add(cabinetId);
                    }
                }
            }
            else
            {
                foreach (string cabinetId in hashedList)
                {
                    // List.Remove drops only the first matching entry. For example, [h1, h2, h3]
                    // minus [h2] gives [h1, h3].
                    if (hashedCabinetsListFromItem.Contains(cabinetId))
                    {
                        hashedCabinetsListFromItem.Remove(cabinetId);
                    }
                }
            }
        }
        #endregion
    }
}
