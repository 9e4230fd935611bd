/*
 * Two static, settable container references shared across the process; they stay null until
 * assigned, and nothing here synchronizes access.
 */
using ZentaNor.IoC.Interfaces;

namespace ZentaNor.Client.Common.Contracts.Infrastructure {
	public static class InjectionContainer
    {
        public static IInjectionContainer Current { get; set; }
        public static IInjectionContainer ExtensibilityContainer { get; set; }
    }
}
