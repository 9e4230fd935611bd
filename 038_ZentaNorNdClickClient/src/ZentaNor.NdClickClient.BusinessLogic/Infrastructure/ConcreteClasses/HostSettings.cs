/*
 * Answers the client's current API host and user from the client's own services: the host is the
 * name of the current host settings, and the user is the current user id.
 */
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.NdClick.Contracts.Interfaces;
using IHostSettings = ZentaNor.NdClick.Contracts.Interfaces.IHostSettings;

namespace ZentaNor.NdClickClient.BusinessLogic.Infrastructure.ConcreteClasses
{
    /// <summary>
    /// The client's current API host and signed-in user, whose local document list ndClick works on.
    /// </summary>
    public class HostSettings : IHostSettings
    {
        private readonly IHostSettingsProvider hostSettingsProvider;
        private readonly IUserAdapter userAdapter;

        public HostSettings(IHostSettingsProvider hostSettingsProvider, IUserAdapter userAdapter)
        {
            this.hostSettingsProvider = hostSettingsProvider;
            this.userAdapter = userAdapter;
        }

        public string GetHost()
        {
            // A missing current settings object gives a null host instead of an exception.
            return hostSettingsProvider.GetCurrentSettings()?.Name;
        }

        public string GetUser()
        {
            // Blocks the calling thread until the user adapter's task ends; a faulted task throws
            // an AggregateException here.
            return userAdapter.GetCurrentUserId().Result;
        }
    }
}
