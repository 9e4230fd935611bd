/*
 * Exposes the circuit-breaker settings with fixed inclusive ranges: 2–25 activities and 1–10
 * minutes. Getters return the stored value when it is in range and otherwise the setting's
 * default, parsed from its string form. Setters reject out-of-range values with
 * ArgumentOutOfRangeException, then store the new value and log the change. The can-change flags
 * ask the settings object whether a setting is read-only, keyed by the property name. SaveSettings
 * and ReloadSettings simply forward to the settings object's Save and Reload.
 */
using System;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;

namespace ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity
{
    public class CircuitBreakerSettingsAdapter : ICircuitBreakerSettingsAdapter
    {
        /// <summary>
        /// Both bounds are inclusive in the range checks below, so 2 and 25 activities are valid,
        /// as are 1 and 10 minutes.
        /// </summary>
        private const int CircuitBreakerMinimumNumberOfActivities = 2;
        private const int CircuitBreakerMaximumNumberOfActivities = 25;
        private const int CircuitBreakerMinimumNumberOfMinutes = 1;
        private const int CircuitBreakerMaximumNumberOfMinutes = 10;

        private readonly ICircuitBreakerSettings circuitBreakerSettings;
        private readonly ICircuitBreakerLogger circuitBreakerLogger;

        public CircuitBreakerSettingsAdapter(ICircuitBreakerSettings circuitBreakerSettings, ICircuitBreakerLogger circuitBreakerLogger)
        {
            this.circuitBreakerSettings = circuitBreakerSettings;
            this.circuitBreakerLogger = circuitBreakerLogger;
        }

        /// <summary>
        /// The read-only lookup uses nameof, so the key is the property name
        /// "CircuitBreakerEnabled" and follows any rename of that property.
        /// </summary>
        public bool CanChangeCircuitBreakerEnabledState => !circuitBreakerSettings.IsReadOnlySettings(nameof(circuitBreakerSettings.CircuitBreakerEnabled));
        
        public int CircuitBreakerActivitiesMinimumNumber => CircuitBreakerMinimumNumberOfActivities;

        public int CircuitBreakerActivitiesMaximumNumber => CircuitBreakerMaximumNumberOfActivities;

        public int CircuitBreakerMinutesMinimumNumber => CircuitBreakerMinimumNumberOfMinutes;

        public int CircuitBreakerMinutesMaximumNumber => CircuitBreakerMaximumNumberOfMinutes;

        public bool CanChangeCircuitBreakerActivitiesNumber => !circuitBreakerSettings.IsReadOnlySettings(nameof(circuitBreakerSettings.CircuitBreakerActivities));

        public bool CanChangeCircuitBreakerMinutesNumber => !circuitBreakerSettings.IsReadOnlySettings(nameof(circuitBreakerSettings.CircuitBreakerMinutes));

        public bool GetCircuitBreakerEnabledState() => circuitBreakerSettings.CircuitBreakerEnabled;


        public void SetCircuitBreakerEnabledState(bool isEnabled)
        {
            circuitBreakerSettings.CircuitBreakerEnabled = isEnabled;
            // The message format receives the word "enabled" or "disabled" rather than the
            // boolean.
            circuitBreakerLogger.Log(string.Format(ActionTextHelper.CircuitBreakerEnabledStateChangeMessageFormat, isEnabled ? "enabled" : "disabled"));
        }

        public int GetCircuitBreakerActivitiesNumber()
        {
            var activitiesNumber = circuitBreakerSettings.CircuitBreakerActivities;
            // A stored value outside 2–25, for example 30, is not corrected in storage; the
            // default is returned instead. int.Parse throws if the default's text is not an
            // integer.
            return CheckIfActivitiesNumberWithinRange(activitiesNumber)
                ? activitiesNumber
                : int.Parse(circuitBreakerSettings.GetDefaultValue(nameof(circuitBreakerSettings.CircuitBreakerActivities)).ToString());
        }

        public void SetCircuitBreakerActivitiesNumber(int activitiesNumber)
        {
            // For example, 1 or 26 throws before anything is stored or logged, while 2 and 25 are
            // accepted.
            if (!CheckIfActivitiesNumberWithinRange(activitiesNumber))
            {
                throw new ArgumentOutOfRangeException(nameof(activitiesNumber));
            }

            circuitBreakerSettings.CircuitBreakerActivities = activitiesNumber;
            circuitBreakerLogger.Log(string.Format(ActionTextHelper.CircuitBreakerNumberOfActivitiesChangeMessageFormat, activitiesNumber));
        }

        private bool CheckIfActivitiesNumberWithinRange(int activitiesNumber) =>
            activitiesNumber >= CircuitBreakerActivitiesMinimumNumber && activitiesNumber <= CircuitBreakerActivitiesMaximumNumber;

        public int GetCircuitBreakerMinutesNumber()
        {
            var minutesNumber = circuitBreakerSettings.CircuitBreakerMinutes;
            // Same fallback as for activities: a stored 0 or 15 returns the parsed default, and
            // the stored value is left as it is.
            return CheckIfMinutesNumberWithinRange(minutesNumber)
                ? minutesNumber
                : int.Parse(circuitBreakerSettings.GetDefaultValue(nameof(circuitBreakerSettings.CircuitBreakerMinutes)).ToString());
        }

        public void SetCircuitBreakerMinutesNumber(int minutesNumber)
        {
            // Values outside 1–10 throw before the setting is touched, so nothing is logged for a
            // rejected value.
            if (!CheckIfMinutesNumberWithinRange(minutesNumber))
            {
                throw new ArgumentOutOfRangeException(nameof(minutesNumber));
            }

            circuitBreakerSettings.CircuitBreakerMinutes = minutesNumber;
            circuitBreakerLogger.Log(string.Format(ActionTextHelper.CircuitBreakerNumberOfMinutesChangeMessageFormat, minutesNumber));
        }

        private bool CheckIfMinutesNumberWithinRange(int minutesNumber) =>
            minutesNumber >= CircuitBreakerMinutesMinimumNumber && minutesNumber <= CircuitBreakerMinutesMaximumNumber;

        public void ReloadSettings() => circuitBreakerSettings.Reload();
        
        public void SaveSettings() => circuitBreakerSettings.Save();
    }
}
