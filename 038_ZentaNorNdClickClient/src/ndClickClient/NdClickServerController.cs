/*
 * Starts, stops and disposes a local server built from the injection container, and prepares the
 * client context. InitServer limits TLS to 1.2, then starts the server with a certificate file
 * beside the entry assembly. InitializeContext runs the context initializer and its echo cleanup.
 * Failures in both are logged through the container's logger rather than thrown.
 */
using ZentaNor.IoC.Interfaces;
using System;
using System.IO;
using System.Net;
using ZentaNor.NdClick.Contracts.Infrastructure.IoC;
using ZentaNor.NdClick.Contracts.Interfaces;
using System.Reflection;
using ZentaNor.NdClickClient.BusinessLogic.Infrastructure.Interfaces;

namespace ZentaNor.NdClickClient
{
    public class NdClickServerController
    {
        private const string WindowsCertificateName = "ndClickKey.pfx";
        private readonly ZentaNor.NdClickServer.Server ndClickServer;
        private readonly IInjectionContainer containerWrapper;

        public NdClickServerController(IInjectionContainer containerWrapper)
        {
            this.containerWrapper = containerWrapper;
            ndClickServer = new ZentaNor.NdClickServer.Server(containerWrapper);
        }

        public void InitServer()
        {
            // Assignment replaces the allowed protocol set rather than adding to it, and it
            // happens before the server starts.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            InitKestrelServer();
        }

        public void InitializeContext()
        {
            try
            {
                IContextInitializer contextInitializer = containerWrapper.Resolve<IContextInitializer>();
                contextInitializer.InitContext();
                contextInitializer.RunEchoCleanup();
            }
            catch (Exception exception)
            {
                containerWrapper.Resolve<INdClickLogger>().Error(exception, "Error while initializing context.");
            }
            finally
            {
                // Runs even when initialization failed, so the shared container is reassigned
                // either way.
                InjectionContainer.Current = Client.Common.Contracts.Infrastructure.InjectionContainer.Current;
            }
        }
        
        public void StopServer()
        {
            ndClickServer.StopServer();
        }

        public void DisposeServer()
        {
            ndClickServer.Dispose();
        }

        private void InitKestrelServer()
        {
            try
            {
                // For an entry assembly at C:\App\client.exe, the certificate path becomes
                // C:\App\ndClickKey.pfx.
                var mydocs = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                var exactPath = Path.Combine(mydocs, WindowsCertificateName);
                ndClickServer.StartServer(exactPath);
            }
            catch (Exception e)
            {
                containerWrapper.Resolve<INdClickLogger>().Error(e, "The local server didn't start");
            }
        }
    }
}
