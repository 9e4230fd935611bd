namespace ZentaNor.Client.Common.Infrastructure
{
    using Contracts.Interfaces;
    using Contracts.Models.Messages;
    using Helpers;

    /// <summary>
    /// Base of the hosts (Office add-ins, extensibility authorization context) that tell the user about a failed operation
    /// or a connection issue pushed as <see cref="ErrorNotificationOrConnectionIssueMessage"/>.
    /// </summary>
    public abstract class ErrorNotificationBase
    {
        private readonly IMessageProvider messageProvider;
        private readonly IInternetConnectionAdapter internetConnectionAdapter;

        protected ErrorNotificationBase(IMessageProvider messageProvider, IInternetConnectionAdapter internetConnectionAdapter)
        {
            this.messageProvider = messageProvider;
            this.internetConnectionAdapter = internetConnectionAdapter;
        }

        protected void OnErrorNotification(ErrorNotificationOrConnectionIssueMessage message)
        {
            var errorMessage = ConnectionIssueMessageHelper.GetConnectionIssueErrorMessage(internetConnectionAdapter, message);

            if (!string.IsNullOrEmpty(errorMessage))
            {
                messageProvider.ShowError(errorMessage);
            }
        }
    }
}
