namespace ZentaNor.Client.Common.Infrastructure
{
   /// <summary>
   /// The Win32 system metrics (SM_*) that GetSystemMetrics is asked for.
   /// </summary>
   public enum SystemMetric
   {
      SmCxSizeFrame = 32,
      SmCxMinTrack = 34,
      SmCyMinTrack = 35,
      SmCxMaxTrack = 59,
      SmCyMaxTrack = 60
   }
}
