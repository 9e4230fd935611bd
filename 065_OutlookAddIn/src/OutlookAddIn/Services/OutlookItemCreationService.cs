/*
 * Picks a wrapper class from the runtime type of an Outlook object (mail, meeting or appointment).
 * It builds the wrapper with the services this instance received plus the instance itself, and
 * only then attaches the Outlook object to it. Any other object, null included, yields null and no
 * wrapper is built.
 */
using Microsoft.Office.Interop.Outlook;
using ZentaNor.LorsaZa.Common.Interfaces;
using ZentaNor.LorsaZa.OutlookAddIn.Interfaces;
using IExceptionLogger = ZentaNor.Client.Common.Contracts.Interfaces.IExceptionLogger;

namespace ZentaNor.LorsaZa.OutlookAddIn
{
    /// <summary>
    /// Wraps Outlook's mails, meetings and appointments in the add-in's items.
    /// </summary>
    public class OutlookItemCreationService : IOutlookItemCreationService
    {
        /// <summary>
        /// These injected services are kept only to be handed, unchanged, to each wrapper, so every
        /// wrapper shares the same instances.
        /// </summary>
        private readonly IExceptionLogger _exceptionLogger;
        private readonly ISecurityProvider _securityProvider;
        private readonly IOutlookApplicationService _outlookApplicationService;
        private readonly IAutoRefreshService _autoRefreshService;
        private readonly IOutlookItemCheckingStateService _checkingStateService;
        private readonly IOutlookItemHelper _outlookItemHelper;
        private readonly IOutlookItemsStateService _outlookItemsStateService;

        public OutlookItemCreationService(
            IExceptionLogger exceptionLogger,
            ISecurityProvider securityProvider,
            IOutlookApplicationService outlookApplicationService,
            IAutoRefreshService autoRefreshService,
            IOutlookItemCheckingStateService checkingStateService,
            IOutlookItemHelper outlookItemHelper,
            IOutlookItemsStateService outlookItemsStateService)
        {
            _exceptionLogger = exceptionLogger;
            _securityProvider = securityProvider;
            _outlookApplicationService = outlookApplicationService;
            _autoRefreshService = autoRefreshService;
            _checkingStateService = checkingStateService;
            _outlookItemHelper = outlookItemHelper;
            _outlookItemsStateService = outlookItemsStateService;
        }

        /// <summary>
        /// The type checks run in order and the first match wins; a null item matches none of them.
        /// </summary>
        public IOutlookItem CreateInstance(object item)
        {
            // Stays null unless one of the three kinds matches.
            OutlookItem outlookItem = null;

            if (item is MailItem)
            {
                // Passing this gives each wrapper the creation service that built it.
                outlookItem = new OutlookMailItem(_exceptionLogger, _securityProvider, _outlookApplicationService, this, _autoRefreshService, _checkingStateService, _outlookItemHelper, _outlookItemsStateService);
            }
            else if (item is MeetingItem)
            {
                outlookItem = new OutlookMeetingItem(_exceptionLogger, _securityProvider, _outlookApplicationService, this, _autoRefreshService, _checkingStateService, _outlookItemHelper, _outlookItemsStateService);
            }
            else if (item is AppointmentItem)
            {
                outlookItem = new OutlookAppointmentItem(_exceptionLogger, _securityProvider, _outlookApplicationService, this, _autoRefreshService, _checkingStateService, _outlookItemHelper, _outlookItemsStateService);
            }

            // The object is attached after construction, so no constructor receives it; for
            // unsupported kinds the null-conditional skips the call.
            outlookItem?.SetOutlookObject(item);
            return outlookItem;
        }
    }
}
