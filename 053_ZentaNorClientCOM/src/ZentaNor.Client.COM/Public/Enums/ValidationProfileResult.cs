using System;

namespace ZentaNor.Client.COM.Enums;

/// <summary>
/// Represents bit-mask values that contain information about profile attributes validation state.
/// </summary>
/// <remarks>
/// With application version 5.4.0 this enum can be automatically imported in winvbs scripts.
/// All enums defined in this file can be used in winvbs as follows:
/// nd.ValidationProfileResult.Successful or ZentaNor.Client.COM.Enums.ValidationProfileResult.Successful
/// </remarks>
[Flags]
public enum ValidationProfileResult
{
    /// <summary>
    /// InternalError is 0, meaning no flag is set. Compare it with ==, because HasFlag(0) is true
    /// for any value.
    /// </summary>
    InternalError = 0x00,

    Successful = 0x01,

    Required = 0x02,

    PromptIfEmpty = 0x04
}
