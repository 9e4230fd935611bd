/*
 * Keeps a shared flag that says whether the synchronization service answers on its pipe. The
 * static constructor builds the factory and probes once, so the flag is set before first use. It
 * then re-probes every 10 seconds on a timer thread, and the adapter reads the flag before each
 * call.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using ZentaNor.SyncServiceClient.NdSynchronizationService;

namespace ZentaNor.SyncServiceClient
{
    public static class NdSynchronizationServiceHelper
    {
        private const int ServiceConnectionCheckInterval = 10000;
        private static readonly Timer serviceConnectionCheckTimer;
        private static readonly ChannelFactory<INdSynchronizationService> serviceChannelFactory;

        static NdSynchronizationServiceHelper()
        {
            var serviceProvider = new NdSynchronizationServiceProvider();
            serviceChannelFactory = serviceProvider.GetSynchronizationServiceChannelFactory();

            CheckServiceConnection();
            // The timer is created with no due time and started by Change, so the first periodic
            // probe comes 10000 ms after the initial one.
            serviceConnectionCheckTimer = new Timer(_ => { CheckServiceConnection(); });
            serviceConnectionCheckTimer.Change(ServiceConnectionCheckInterval, ServiceConnectionCheckInterval);
        }

        public static bool IsServiceRunning { get; private set; }

        private static void CheckServiceConnection()
        {
            var client = serviceChannelFactory.CreateChannel();
            var clientChannel = (ICommunicationObject) client;

            try
            {
                clientChannel.Open();
                IsServiceRunning = true;
                clientChannel.Close();
            }
            catch
            {
                IsServiceRunning = false;
                clientChannel.Abort();
            }
        }
    }
}
