// Stand-in for Microsoft App Center (Microsoft.AppCenter, Microsoft.AppCenter.Analytics, Microsoft.AppCenter.Crashes), the
// telemetry service ndSync starts. No service is called from here: Start records the app secret and the services asked for.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        private static readonly List<Type> startedServices = new List<Type>();

        public static string AppSecret { get; private set; }
        public static bool Enabled { get; private set; }
        public static IReadOnlyList<Type> StartedServices => startedServices;

        public static void Start(string appSecret, params Type[] services)
        {
            AppSecret = appSecret;
            startedServices.AddRange(services);
            Enabled = true;
        }

        public static Task SetEnabledAsync(bool enabled)
        {
            Enabled = enabled;
            return Task.CompletedTask;
        }

        public static Task<bool> IsEnabledAsync() => Task.FromResult(Enabled);
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public class Analytics { }
}

namespace Microsoft.AppCenter.Crashes
{
    public class Crashes { }
}
