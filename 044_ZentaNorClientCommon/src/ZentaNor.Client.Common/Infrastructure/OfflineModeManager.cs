/*
 * Answers two questions from the authentication adapter: integration counts as disabled exactly
 * when authentication is off, and the user counts as authenticated when a user name comes back.
 */
using ZentaNor.Client.Common.Interfaces;
using ZentaNor.Decorators;
using System;
using ZentaNor.Decorators.DecoratorFactories;

namespace ZentaNor.Client.Common.Infrastructure
{
    public class OfflineModeManager : IOfflineModeManager
    {
        private readonly IAuthenticationAdapter authenticationAdapter;

        public OfflineModeManager(IAuthenticationAdapter authenticationAdapter)
        {
            this.authenticationAdapter = authenticationAdapter;
        }
        /// <summary>
        /// Virtual, so a subclass can replace this rule.
        /// </summary>
        public virtual bool IsIntegrationDisabled()
        {
            return !authenticationAdapter.IsAuthenticationEnabled();
        }

        /// <summary>
        /// Only null means not authenticated; an empty name still counts.
        /// </summary>
        public bool IsAuthenticated => authenticationAdapter.GetAuthenticatedUserName() != null;

        private static Lazy<TraceLogCallDecorator> TraceLogCallDecorator = new Lazy<TraceLogCallDecorator>(DefaultFactory.GetDecorator<TraceLogCallDecorator>);
    }
}
