/*
 * Picks the text to show for a failed operation carried by an
 * ErrorNotificationOrConnectionIssueMessage. If a ReactiveUI user-error handler answers, an empty
 * string comes back. Otherwise an unreachable API gives the adapter's connection message, a
 * missing entity gives a resource text, and any other exception gives the generic server-error
 * text. With none of these, the result is empty.
 */
using System.Reactive.Linq;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Properties;
using ZentaNor.Rest.Contracts.Enums;
using ReactiveUI;

namespace ZentaNor.Client.Common.Helpers
{
    public static class ConnectionIssueMessageHelper
    {
        public static string GetConnectionIssueErrorMessage(IInternetConnectionAdapter internetConnectionAdapter, ErrorNotificationOrConnectionIssueMessage message)
        {
            if (HandleUserError())
            {
                return string.Empty;
            }

            var errorMessage = string.Empty;
            // NullCheck falls back to false, so a null OperationResult skips both status branches
            // and only the exception is checked.
            if (message.OperationResult.NullCheck(_ => _.Status == OperationStatus.ApiUnreachable, false))
            {
                errorMessage = internetConnectionAdapter.GetConnectionIssueMessage();
            }
            else if (message.OperationResult.NullCheck(_ => _.Status == OperationStatus.EntityNotFound, false))
            {
                errorMessage = Resources.EntityNotFoundMessage;
            }
            else if (message.Exception != null)
            {
                errorMessage = Resources.ErrorMessageFor302And500HttpStatuses;
            }

            return errorMessage;
        }

        private static bool HandleUserError()
        {
            try
            {
                // First blocks until a registered handler answers; with no handler ReactiveUI
                // raises UnhandledUserErrorException instead.
                UserError.Throw(string.Empty).First();
                return true;
            }
            catch (UnhandledUserErrorException)
            {
                return false;
            }
        }
    }
}
