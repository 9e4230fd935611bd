/*
 * Wraps calls to the local synchronization service. Each call opens a fresh channel from a factory
 * built once per adapter, runs the caller's delegate and closes the channel. Failures are
 * swallowed, so callers get default values rather than exceptions.
 */
using System;
using System.ServiceModel;
using ZentaNor.SyncServiceClient.NdSynchronizationService;

namespace ZentaNor.SyncServiceClient
{
    public class NdSynchronizationServiceAdapter
    {
        private readonly ChannelFactory<INdSynchronizationService> serviceChannelFactory;
        public NdSynchronizationServiceAdapter()
        {
            var serviceProvider = new NdSynchronizationServiceProvider();
            serviceChannelFactory = serviceProvider.GetSynchronizationServiceChannelFactory();
        }

        public TResult CallServiceWithResult<TResult>(Func<INdSynchronizationService, TResult> func)
        {
            // This relies on the helper's periodic probe, so a service that has just stopped may
            // still be called.
            if (NdSynchronizationServiceHelper.IsServiceRunning == false)
            {
                return default;
            }
            
            var client = serviceChannelFactory.CreateChannel();
            var clientChannel = (ICommunicationObject)client;

            try
            {
                clientChannel.Open();
                var result = func.Invoke(client);
                clientChannel.Close();
                return result;
            }
            catch
            {
                // Abort is used rather than Close, since closing a faulted channel would throw
                // again.
                clientChannel.Abort();
                return default;
            }
        }

        public void CallService(Action<INdSynchronizationService> action)
        {
            CallServiceWithResult(client =>
            {
                action.Invoke(client);
                return (object)null;
            });
        }
    }
}
