namespace ZentaNor.Client.Common.Contracts.Interfaces;

/// <summary>
/// The result is nullable, so callers must handle a missing version instead of assuming a number.
/// </summary>
public interface IDradaZoAPI
{
    /// <summary>
    /// Get the client version known by the backend
    /// </summary>
    long? GetClientApiVersion();
}
