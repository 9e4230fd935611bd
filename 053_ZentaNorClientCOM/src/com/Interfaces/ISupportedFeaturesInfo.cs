/*
 * Feature switches keyed by name: IsFeatureSupported queries one, while EnableFeature and
 * DisabeFeature switch it on or off. IsFeatureSupported holds DispId 0, the default member.
 */
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    [ComVisible(true)]
    [Guid("72DC0262-B798-460E-A51A-4108279BE6D1")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ISupportedFeaturesInfo
    {
        [DispId(0)]
        bool IsFeatureSupported(string featureName);

        [DispId(1)]
        void EnableFeature(string featureName);

        [DispId(2)]
        void DisabeFeature(string featureName);
    }
}
