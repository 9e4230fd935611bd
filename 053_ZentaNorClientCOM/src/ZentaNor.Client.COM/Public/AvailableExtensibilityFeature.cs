namespace ZentaNor.Client.COM;

/// <summary>
/// Features a COM client can announce through <c>ISupportedFeaturesInfo.EnableFeature</c> (by name).
/// </summary>
public enum AvailableExtensibilityFeature
{
    NdConnectFileLocking,
    RealignmentProfileHttpRequest,
    MultitenantOperationsProfileHttpRequest,
}
