/*
 * Controls the lifetime of the EO web browser engine according to two registry settings, low
 * memory usage mode and the authorization method. Restart and Shutdown share one lock and act only
 * when the engine is in the other state, so repeated calls do nothing. The IfNeeded methods run on
 * a background task: the engine is started early only for EOWP authorization outside low memory
 * mode, and is shut down in every other case.
 */
using System;
using EO.WebBrowser;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;

namespace ZentaNor.Client.Common.Helpers
{
    public class WebBrowserHelper : IWebBrowserHelper
    {
        private const string LowMemoryUsageMode = "LowMemoryUsageMode";
        private const string AuthorizationMethodSettingName = "AuthorizationMethod";

        private bool isLowMemoryUsageMode;
        private AuthorizationMethod authorizationMethod;
        private readonly ITaskFactoryHelper taskFactoryHelper;
        private readonly object startStopLocker;

        public WebBrowserHelper(ITaskFactoryHelper taskFactoryHelper, IRegistrySettingsReader registrySettingsReader, IExceptionLogger exceptionLogger)
        {
            this.taskFactoryHelper = taskFactoryHelper;
            startStopLocker = new object();

            // If reading settings throws, the error is logged and the fields keep whatever they
            // held, so low memory mode may stay false.
            try
            {
                isLowMemoryUsageMode = registrySettingsReader.ReadBooleanValue(LowMemoryUsageMode, false);
                // A missing or unrecognised setting falls back to EO authorization.
                if (!Enum.TryParse(registrySettingsReader.ReadStringValue(AuthorizationMethodSettingName), out authorizationMethod))
                {
                    authorizationMethod = AuthorizationMethod.EO;
                }
            }
            catch (Exception e)
            {
                exceptionLogger.Log(e);
            }
        }

        public void Initialize()
        {
            EO.WebBrowser.Runtime.AddLicense("YOUR_EO_LICENSE_KEY");
            EO.Base.Runtime.EnableEOWP = true;
        }

        public void Restart()
        {
            lock (startStopLocker)
            {
                if (EO.Base.Runtime.HasShutdown)
                {
                    EO.Base.Runtime.Restart();
                }
            }
        }

        public void Shutdown()
        {
            lock (startStopLocker)
            {
                if (!EO.Base.Runtime.HasShutdown)
                {
                    EO.Base.Runtime.Shutdown();
                }
            }
        }

        public void ShutdownEoEngineIfNeeded()
        {
            taskFactoryHelper.StartNew(() =>
            {
                if (isLowMemoryUsageMode || authorizationMethod != AuthorizationMethod.EOWP)
                {
                    Shutdown();
                }
            });
        }

        public void PreInitializeEoEngineIfNeeded()
        {
            taskFactoryHelper.StartNew(() =>
            {
                if (!isLowMemoryUsageMode && authorizationMethod == AuthorizationMethod.EOWP)
                {
                    // Holding the lock keeps a concurrent Shutdown out between the restart and the
                    // web view creation; Restart takes the same lock again, which a C# lock allows
                    // on one thread.
                    lock (startStopLocker)
                    {
                        Restart();
                        // Creates a web view on its own ThreadRunner and disposes both at once;
                        // the block is empty, so only the side effects of creating them matter.
                        using (var threadRunner = new ThreadRunner())
                        using (threadRunner.CreateWebView())
                        {
                        }
                    }
                }
            });
        }
    }
}
