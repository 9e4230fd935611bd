/*
 * Exposes facts about the process environment: named pipe URIs, a mutex name, feature and tracing
 * flags, and an alternative update URL. It also provides a string hashing helper, a check on the
 * echoing client, and an environment summary string.
 */
using System;

namespace ZentaNor.Client.Common.Contracts.Interfaces;

public interface IEnvironmentHelper
{
    string GetHashString(string inputString);
    Uri EchoingNamedPipeUri { get; }
    Uri NotificationNamedPipeUri { get; }
    string EchoingClientMutexName { get; }
    bool IsTracingEnabled { get; }
    bool IsRestTracingEnabled { get; }
    bool IsContentServerEnabled { get; }
    bool IsSplunkTracingEnabled { get; }
    bool IsAlternativeUpdateUrlEnabled { get; }
    string AlternativeUpdateUrl { get; }
    bool ShowComputerOption { get; }
    bool EnableAnalyticLogging { get; }
    bool IsEchoingClientAlreadyLaunched();
    string GetEnvironmentInfo();
    bool IsPerformanceMetricsEnabled { get; }
}
