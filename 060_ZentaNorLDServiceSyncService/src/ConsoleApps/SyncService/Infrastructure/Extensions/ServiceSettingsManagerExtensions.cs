/*
 * Reads the global synchronization pause flag from the settings manager and, when it is set,
 * writes an Info log entry tagged with an optional cabinet id before returning the flag. The
 * overload without a cabinet id passes null for it.
 */
using EnsureThat;

using ZentaNor.LDService.Common;
using ZentaNor.LDService.Common.Annotations;
using ZentaNor.LDService.Persistence;
using ZentaNor.LDService.SyncService.Properties;

using NLog;

namespace ZentaNor.LDService.SyncService.Infrastructure.Extensions
{
    public static class ServiceSettingsManagerExtensions
    {
        public static bool IsSynchronizationPaused([NotNull] this IServiceSettingsManager serviceSettingsManager,
                                                   [NotNull] ILogger logger)
        {
            return IsSynchronizationPaused(serviceSettingsManager, null, logger);
        }

        public static bool IsSynchronizationPaused([NotNull] this IServiceSettingsManager serviceSettingsManager,
                                                   [CanBeNull] string cabinetId,
                                                   [NotNull] ILogger logger)
        {
            Ensure.Any.IsNotNull(serviceSettingsManager, nameof(serviceSettingsManager));
            Ensure.Any.IsNotNull(logger, nameof(logger));

            var isPaused = serviceSettingsManager.GetIsSynchronizationPaused();

            if (isPaused)
            {
                // An entry is written on every check that finds the service paused, and none when
                // it is running; cabinetId may be null here.
                logger.Log(cabinetId, null, LogLevel.Info, Resource.JobServiceIsPausedMessage);
            }

            return isPaused;
        }
    }
}
