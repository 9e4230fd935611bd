/*
 * Reports connectivity in two stages: an operating-system check first, then, when an access token
 * is saved, a user-info request to the REST API.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity
{
    using ZentaNor.Client.Common.Contracts.Interfaces;
    using ZentaNor.Rest.Contracts.Controllers;
    using ZentaNor.Rest.Contracts.Enums;
    using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
    using ZentaNor.SyncClient.Common.Properties;

    public class InternetConnectionAdapter : IInternetConnectionAdapter
    {
        private readonly IProtectedSaver protectedSaver;
        private readonly IRestApiFacade restApiFacade;

        public InternetConnectionAdapter(IProtectedSaver protectedSaver, IRestApiFacade restApiFacade)
        {
            this.protectedSaver = protectedSaver;
            this.restApiFacade = restApiFacade;
        }

        public bool IsInternetConnected()
        {
            if (!NativeMethods.IsInternetConnected())
            {
                return false;
            }

            var accessToken = this.protectedSaver.GetAccessToken();

            if (accessToken == null)
            {
                return NativeMethods.IsInternetConnected();
            }

            // Only a CommunicationError status counts as offline; any other status, including a
            // failed request that still reached the server, returns true.
            return this.restApiFacade.V1.User.GetUserInfo(null).Status != OperationStatus.CommunicationError;
        }

        public string GetConnectionIssueMessage()
        {
            // The same resource text is returned no matter which check failed.
            return Resources.NoInternetConnectionMessage;
        }
    }
}
