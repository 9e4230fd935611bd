/*
 * Carries the retry limit and two delay values used for host-restart retries.
 */
namespace ZentaNor.Decorators.DecoratorSettings
{
    public class RestartHostSettings
    {
        public int RetryCount { get; set; }

        public int MinimumDelay { get; set; }

        public int MaximumDelay { get; set; }
    }
}
