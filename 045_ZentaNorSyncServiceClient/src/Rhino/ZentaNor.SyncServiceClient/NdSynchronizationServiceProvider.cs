/*
 * Builds the channel factory that both the adapter and the status helper use. It pairs an
 * unsecured named-pipe binding with a pipe address that embeds the current Windows account name,
 * so each user gets a distinct address.
 */
using System;
using System.IO;
using System.Security.Principal;
using System.ServiceModel;
using System.ServiceModel.Channels;
using ZentaNor.SyncServiceClient.NdSynchronizationService;

namespace ZentaNor.SyncServiceClient
{
    public class NdSynchronizationServiceProvider
    {
        private const string SynchronizationServiceNamedPipeName = "net.pipe://localhost/SynchronizationService-{0}";

        public ChannelFactory<INdSynchronizationService> GetSynchronizationServiceChannelFactory()
        {
            var synchronizationServiceBinding = new NetNamedPipeBinding(NetNamedPipeSecurityMode.None);
            var synchronizationServiceEndpointAddress = new EndpointAddress(SynchronizationNamedPipeUri());
            return new ChannelFactory<INdSynchronizationService>(synchronizationServiceBinding, synchronizationServiceEndpointAddress);
        }

        private string GetFullUserName()
        {
            return WindowsIdentity.GetCurrent().Name.Replace(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        }

        private Uri SynchronizationNamedPipeUri()
        {
            return new Uri(string.Format(SynchronizationServiceNamedPipeName, GetFullUserName()));
        }
    }
}
