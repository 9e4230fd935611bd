/*
 * Adds a COM-visible FilingNotification event to the add-in utilities. The constructor subscribes
 * to the global event stream, keeps only saving-process messages that contain exactly one mail
 * item, and for each one builds email metadata (message id, subject, sent time) and profile
 * attributes from the first saving location. It raises the event on a task from the task factory
 * helper. Errors while building the data are logged instead of being thrown back to the publisher.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Runtime.InteropServices;
using ZentaNor.EmailManagement.Communication.FilingNotification;
using ZentaNor.EmailManagement.Communication.FilingNotification.Interfaces;
using ZentaNor.EmailManagement.OutlookUtilities;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.OutlookAddIn.Helpers;
using ZentaNor.Client.OutlookAddIn.Messages;
using ZentaNor.Rest.Contracts.Enums.V1;
using ProfileAttribute = ZentaNor.EmailManagement.Communication.FilingNotification.ProfileAttribute;
using EmailMetadata = ZentaNor.EmailManagement.Communication.FilingNotification.EmailMetadata;

namespace ZentaNor.Client.OutlookAddIn
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComSourceInterfaces(typeof(IFilingNotifiable))]
    public class AddinUtilities2 : AddinUtilities
    {        
        private readonly IEventStream globalEvents;
        private readonly IExceptionLogger exceptionLogger;
        private readonly ITaskFactoryHelper taskFactoryHelper;

        /// <summary>
        /// The subscription is never disposed, so it stays active as long as the event stream
        /// publishes.
        /// </summary>
        public AddinUtilities2(IEventStream globalEvents,
                               IExceptionLogger exceptionLogger, 
                               ITaskFactoryHelper taskFactoryHelper,
                               IOutlookUtilitiesFactory outlookUtilitiesFactory) : base(outlookUtilitiesFactory)
        {
            this.globalEvents = globalEvents;
            this.exceptionLogger = exceptionLogger;
            this.taskFactoryHelper = taskFactoryHelper;

            globalEvents.Of<SavingProcessInitializedMessage>()
                        .Where(message => CheckIsSavingProcessForSingleEmailAndSingleLocation(message))
                        .Subscribe(message => RaiseFilingNotification(message));
        }

        /// <summary>
        /// Counts only documents that represent mail items; two documents with one mail item among
        /// them still pass. A null message or a null document list gives false.
        /// </summary>
        private bool CheckIsSavingProcessForSingleEmailAndSingleLocation(SavingProcessInitializedMessage savingProcessInitializedMessage)
        {
            if (savingProcessInitializedMessage == null)
                return false;

            int? mailItemsCount = savingProcessInitializedMessage.OutlookDocumentsForSaving?.Count(i => i.RepresentMessageItem);

            return mailItemsCount == 1;
        }

        private void RaiseFilingNotification(SavingProcessInitializedMessage savingProcessInitializedMessage)
        {
            try
            {
                var emailMetadata = GetEmailMetadata(savingProcessInitializedMessage);
                var profileAttributes = GetProfileAttributes(savingProcessInitializedMessage);

                // The handler field is read when the task runs, and the null-conditional call
                // skips the call when no COM client has subscribed.
                taskFactoryHelper.StartNew(() => filingNotification?.Invoke(emailMetadata, profileAttributes));
            }
            catch (Exception e)
            {
                exceptionLogger.Log(e, true, false);
            }
        }

        private EmailMetadata GetEmailMetadata(SavingProcessInitializedMessage savingProcessInitializedMessage)
        {
            // Uses the first mail item; the filter above guarantees that exactly one exists.
            var emailOutlookItem = savingProcessInitializedMessage.OutlookDocumentsForSaving.FirstOrDefault(i => i.RepresentMessageItem)?.OutlookItem;

            return new EmailMetadata()
            {
                MessageId = outlookUtilities.GetMessageId(emailOutlookItem, 100),
                Subject = emailOutlookItem.GetOutlookItemSubject(),
                SentTime = GetOutlookItemSentDateString(emailOutlookItem)
            };
        }

        /// <summary>
        /// The "O" format with Local kind yields a round-trip string that includes the local UTC
        /// offset; a null item or a sent date that is not a DateTime gives an empty string.
        /// </summary>
        private string GetOutlookItemSentDateString(object outlookItem) =>
            outlookItem?.GetOutlookItemSentDate() is DateTime sentDate
            ? DateTime.SpecifyKind(sentDate, DateTimeKind.Local).ToString("O")
            : string.Empty;

        private ProfileAttribute[] GetProfileAttributes(SavingProcessInitializedMessage savingProcessInitializedMessage)
        {
            // Attributes are sent only when the item is saved to at most one location; with
            // several locations an empty array is returned.
            if (savingProcessInitializedMessage?.SavingLocations?.Count > 1)
                return new ProfileAttribute[0];

            var profileAttributesFromSaveModel = savingProcessInitializedMessage.SavingLocations?.FirstOrDefault()?.ProfileAttributes;

            if (profileAttributesFromSaveModel == null)
                return new ProfileAttribute[0];

            return profileAttributesFromSaveModel
                    .Select(i => new ProfileAttribute() 
                                {
                                    Id = i.Id,
                                    RepositoryId = i.RepositoryId,
                                    Name = i.Definition.Name,
                                    Value = GetProfileAttributeValue(i) 
                                })
                   .ToArray();
        }

        /// <summary>
        /// Returns an array because a multi-select lookup attribute can hold several values; the
        /// other types always give a single element.
        /// </summary>
        private string[] GetProfileAttributeValue(Client.Common.Contracts.Models.ProfileAttribute profileAttribute)
        {
            // DateTime..
            if (profileAttribute.Definition.Type == NdAttributeType.DateTime)
            {
                // A blank date is passed through unchanged, even if it is null, rather than being
                // parsed.
                if (string.IsNullOrWhiteSpace(profileAttribute.Value))
                    return new string[] { profileAttribute.Value };

                // For some reason format "u" or "U" is not supported on some machines, so, convert to "O" manually
                var parsedDate = DateTime.Parse(profileAttribute.Value, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeLocal);

                // AssumeLocal makes a date without an offset local, so "O" prints it with the
                // machine's offset.
                return new[] { parsedDate.ToString("O") };
            }
            // MultiSelectList ..
            else if (profileAttribute.Definition.UseLookup && profileAttribute.Definition.AllowMultipleValues)
            {                
                return profileAttribute.Value.DivideToValues(false).ToArray();
            }
            // Return value as is for String and SingleSelectList
            else
            {                
                return new string[] { profileAttribute.Value };
            }
        }

        /// <summary>
        /// Private backing delegate with explicit add and remove accessors, so
        /// RaiseFilingNotification can invoke it while COM clients subscribe through the source
        /// interface.
        /// </summary>
        private event FilingNotification filingNotification;

        public event FilingNotification FilingNotification
        {
            add { filingNotification += value; }
            remove { filingNotification -= value; }
        }
    }
}
