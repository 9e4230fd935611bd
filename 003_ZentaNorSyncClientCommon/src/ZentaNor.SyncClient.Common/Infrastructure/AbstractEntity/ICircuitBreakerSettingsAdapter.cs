/*
 * Declares an adapter over circuit-breaker settings for the enabled flag, the activities number
 * and the minutes number. Each of the three has a get/set pair and a flag saying whether it can be
 * changed. The two numbers also have minimum and maximum properties, and ReloadSettings and
 * SaveSettings sit alongside.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity
{
    public interface ICircuitBreakerSettingsAdapter
    {
        bool CanChangeCircuitBreakerEnabledState { get; }

        int CircuitBreakerActivitiesMinimumNumber { get; }

        int CircuitBreakerActivitiesMaximumNumber { get; }

        int CircuitBreakerMinutesMinimumNumber { get; }

        int CircuitBreakerMinutesMaximumNumber { get; }

        bool CanChangeCircuitBreakerActivitiesNumber { get; }

        bool CanChangeCircuitBreakerMinutesNumber { get; }

        bool GetCircuitBreakerEnabledState();

        void SetCircuitBreakerEnabledState(bool isEnabled);

        int GetCircuitBreakerActivitiesNumber();

        void SetCircuitBreakerActivitiesNumber(int activitiesNumber);

        int GetCircuitBreakerMinutesNumber();

        void SetCircuitBreakerMinutesNumber(int minutesNumber);

        void ReloadSettings();

        void SaveSettings();
    }
}
