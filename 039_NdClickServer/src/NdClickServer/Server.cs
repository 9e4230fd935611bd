/*
 * Starts a single HTTPS host bound to the loopback address on the first usable port between 60500
 * and 60549, and stops it on request or on disposal. StartServer walks the ports in order. On
 * Windows it first checks the active TCP listener table, then briefly binds a throwaway host with
 * an empty pipeline to prove the port can be taken, and rechecks the listener table before it
 * builds the real host. The real host uses the nested Startup, which registers a CORS policy and
 * passes requests to Nancy through OWIN. The running host is kept in one field, so StartServer
 * does nothing until StopServer clears it.
 */
extern alias Nancy2;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Owin;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.AspNetCore.Server.Kestrel.Https;
using Microsoft.Extensions.DependencyInjection;
using Nancy2::Nancy;
using Nancy2::Nancy.Owin;
using ZentaNor.IoC.Interfaces;
using ZentaNor.NdClick.Contracts.Interfaces;
using ZentaNor.NdClickServer.Infrastructure;
using ZentaNor.NdClickServer.Infrastructure.Helpers;

namespace ZentaNor.NdClickServer
{
    /// <summary>
    /// Holds at most one started host, in webHost. A null webHost is the signal that a new host may
    /// be started.
    /// </summary>
    public class Server : IDisposable
    {
        /// <summary>
        /// Ports are tried upward from this value. Because IsPortInAvailableRange treats
        /// MaxPortForServer as exclusive, the candidates are 60500 through 60549, which is 50
        /// ports.
        /// </summary>
        private const int MinPortForServer = 60500;
        private const int MaxPortForServer = 60550;

        /// <summary>
        /// ndClickServer instance
        /// </summary>
        private IWebHost webHost;
        /// <summary>
        /// Resolved once in the constructor from the container. Every later log call in this class
        /// goes through it.
        /// </summary>
        private INdClickLogger logger;

        public Server(IInjectionContainer containerWrapper)
        {
            ContainerWrapper = containerWrapper;
            logger = ContainerWrapper.Resolve<INdClickLogger>();
        }

        /// <summary>
        /// Static, so each newly constructed Server replaces the container that every reader of
        /// this property sees.
        /// </summary>
        public static IInjectionContainer ContainerWrapper { get; private set; }

        /// <summary>
        /// Starts the server if the server for the port has not been created before.
        /// </summary>
        public void StartServer(string certificatePath)
        {
            // Makes repeated calls harmless while a host is running; StopServer must null the
            // field before another start can happen.
            if(webHost != null)
            {
                return;
            }

            // The certificate is loaded once, before any port is probed, and the same instance is
            // used for whichever port wins.
            var certificate = CertificateHelper.GetOSSpecificCertificate(certificatePath);

            // The loop has no exit condition of its own; it ends only through the breaks. Example:
            // after i = 49 (port 60549) fails, i = 50 gives 60550, which is out of range, so the
            // "no available ports" message is logged and nothing starts.
            for(int i = 0; ; i++)
            {
                int portForServer = MinPortForServer + i;

                if(!IsPortInAvailableRange(portForServer))
                {
                    logger.Information("ndClick is not running, no available ports.");
                    break;
                }

                if(!CheckServerCanBeStartedOnPort(portForServer))
                {
                    continue;
                }

                // Try a test server to see if something else is already using this port.
                if(!TryToStartServerForPortChecking(portForServer))
                {
                    continue;
                }
                // Make sure the port is still available (sometimes it takes time for it to be closed after unsuccessful connection)
                if(!CheckServerCanBeStartedOnPort(portForServer))
                {
                    continue;
                }

                // Only the first port that passes all three probes reaches this block.
                try
                {
                    // Kestrel listens on the loopback endpoint set in ConfigureKestrel. When
                    // explicit Listen endpoints exist, they take precedence over the UseUrls
                    // address.
                    webHost = new WebHostBuilder()
                        .UseContentRoot(Directory.GetCurrentDirectory())
                        .UseKestrel(ConfigureKestrel(portForServer, certificate))
                        .UseStartup<Startup>()
                        .UseUrls($"https://localhost:{portForServer}")
                        .Build();
                    webHost.Start();

                    logger.Information($"ndClick is running on port: {portForServer} ");
                    break;
                }
                catch(Exception ex)
                {
                    // A failure here stops the search instead of moving on to the next port, so
                    // webHost stays null and a later StartServer call can try again.
                    logger.Error(ex, "ndClick server starting is failed.");
                    break;
                }
            }
        }

        /// <summary>
        /// Outside Windows this always reports true, and only the test bind decides whether the
        /// port is usable.
        /// </summary>
        private bool CheckServerCanBeStartedOnPort(int portForServer)
        {
            // For Windows OS additional check "is port available" because we have a problem with port exclusion
            if(RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                return IsPortAvailable(portForServer);
            }

            return true;
        }

        private bool IsPortInAvailableRange(int port)
        {
            return port >= MinPortForServer && port < MaxPortForServer;
        }

        /// <summary>
        /// Returns true only when Kestrel could really bind the loopback port. Any exception, such
        /// as the address being in use, is logged and yields false. The test host is stopped and
        /// disposed before returning, so the port is released for the real host.
        /// </summary>
        private bool TryToStartServerForPortChecking(int port)
        {
            try
            {
                var portTestWebHost = new WebHostBuilder()
                    .UseKestrel(options => { options.Listen(IPAddress.Loopback, port); })
                    .UseStartup<StartupForPortChecking>()
                    .Build();
                portTestWebHost.Start();

                StopSpecificServer(portTestWebHost);

                return true;
            }
            catch(Exception ex)
            {
                logger.Error(ex);
            }

            return false;
        }

        private bool IsPortAvailable(int port)
        {
            var ipEndPoints = IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners();
            // Only the port number is compared, so a listener on any local address, not just
            // loopback, marks the port as taken.
            var tcpConnInfoArray = ipEndPoints.Select(endpoint => endpoint.Port).ToList();           // This one is listening tcp
            return !tcpConnInfoArray.Contains(port);
        }

        /// <summary>
        /// Stops a passed instance of server.
        /// </summary>
        private void StopSpecificServer(IWebHost host)
        {
            if(host != null)
            {
                // Blocks until shutdown finishes before Dispose, so the port is freed by the time
                // the caller continues.
                host.StopAsync().Wait();
                host.Dispose();
                host = null;
            }
        }

        /// <summary>
        /// Stops current server (started by ndClick).
        /// </summary>
        public void StopServer()
        {
            StopSpecificServer(webHost);
            // Clearing the field is what lets StartServer create a new host afterwards.
            webHost = null;
        }

        /// <summary>
        /// Returns a delegate that Kestrel runs while the host is built, capturing the chosen port
        /// and certificate.
        /// </summary>
        private static Action<KestrelServerOptions> ConfigureKestrel(int port, X509Certificate2 certificate)
        {
            return options =>
                   {
                       // These settings cap simultaneous connections, and simultaneous upgraded
                       // connections, at 100 each.
                       options.Limits.MaxConcurrentConnections = 100;
                       options.Limits.MaxConcurrentUpgradedConnections = 100;

                       // Listening only on the loopback address keeps the server reachable only
                       // from the same machine.
                       options.Listen(IPAddress.Loopback,
                                      port,
                                      listenOptions =>
                                      {
                                          listenOptions.UseHttps(certificate,
                                                                 adapterOptions =>
                                                                 {
                                                                     // Restricts the handshake to TLS 1.2. Clients that
                                                                     // offer only other protocol versions fail to
                                                                     // connect.
                                                                     adapterOptions.SslProtocols = SslProtocols.Tls12;
                                                                 });
                                      });
                   };
        }

        public void Dispose()
        {
            // Stops the host but leaves the field set, so a StartServer call after Dispose returns
            // early.
            if(webHost != null)
            {
                StopSpecificServer(webHost);
            }
        }

        private class Startup
        {
            /// <summary>
            /// Browser origins allowed by the CORS policy. The wildcard entries match only because
            /// SetIsOriginAllowedToAllowWildcardSubdomains is applied below.
            /// </summary>
            readonly string[] origins = new[]
                                        {
                                            "https://*.portal-one.example",
                                            "https://*.portal-two.example",
                                            "https://*.portal-three.example",
                                            "https://*.portal-four.example",
                                            "chrome-extension://EXTENSION_ID_1",
                                            "chrome-extension://EXTENSION_ID_2",
                                            "chrome-extension://EXTENSION_ID_3"
                                        };

            public void ConfigureServices(IServiceCollection serviceCollection)
            {
                serviceCollection.AddCors(options =>
                                          {
                                              options.AddDefaultPolicy(policy =>
                                                                       {
                                                                           // Credentials are allowed, so the listed origins
                                                                           // must stay explicit; the CORS library rejects
                                                                           // any-origin combined with credentials.
                                                                           policy.SetIsOriginAllowedToAllowWildcardSubdomains()
                                                                                 .WithOrigins(origins)
                                                                                 .AllowCredentials()
                                                                                 .AllowAnyHeader()
                                                                                 .AllowAnyMethod();
                                                                       });
                                          });
            }

            public void Configure(IApplicationBuilder app)
            {
                // CORS runs before the OWIN bridge, so preflight answers and CORS response headers
                // are handled before Nancy sees the request.
                app.UseCors();
                app.UseOwin(x => x.UseNancy(new NancyOptions
                                            {
                                                Bootstrapper = new Bootstrapper()
                                            }));
            }
        }

        /// <summary>
        /// Startup for the probe host only: with an empty pipeline it binds the port and serves
        /// nothing.
        /// </summary>
        private class StartupForPortChecking
        {
            public void Configure(IApplicationBuilder app) { }
        }
    }
}
