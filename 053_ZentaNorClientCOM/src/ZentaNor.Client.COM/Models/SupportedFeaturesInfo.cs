/*
 * Tracks named features as on or off for COM clients, with names compared case-insensitively.
 * EnableFeature and DisabeFeature both go through SetFeatureSupportedState, which adds the name or
 * overwrites it. IsFeatureSupported reads the dictionary back and treats unknown names as off.
 */
namespace ZentaNor.Client.COM.Models
{
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.ComVisible(true)]
    [global::System.Runtime.InteropServices.ClassInterface(global::System.Runtime.InteropServices.ClassInterfaceType.None)]
    [global::System.Runtime.InteropServices.ComDefaultInterface(typeof(global::ZentaNor.Client.COM.Interfaces.ISupportedFeaturesInfo))]
    [global::System.Runtime.InteropServices.Guid("517BFA3A-048B-47A0-8AC5-70B93EA3B6CC")]
    [global::System.Runtime.InteropServices.ProgId("ZentaNor.SupportedFeaturesInfo")]
    public class SupportedFeaturesInfo : global::ZentaNor.Client.COM.Interfaces.ISupportedFeaturesInfo
    {
        public bool IsFeatureSupported(string featureName)
        {
            bool isSupported = false;
            // TryGetValue sets isSupported to false on a miss, so a name that was never enabled
            // returns false. A null name throws ArgumentNullException.
            featuresInfo?.TryGetValue(featureName, out isSupported);

            return isSupported;
        }

        public void EnableFeature(string featureName)
        {
            SetFeatureSupportedState(featureName, true);
        }

        public void DisabeFeature(string featureName)
        {
            SetFeatureSupportedState(featureName, false);
        }

        private void SetFeatureSupportedState(string featureName, bool state)
        {
            // After EnableFeature("Export"), DisabeFeature("EXPORT") finds the same key and
            // overwrites it, so IsFeatureSupported("export") then returns false.
            if (!featuresInfo.ContainsKey(featureName))
            {
                featuresInfo.Add(featureName, state);
                return;
            }

            featuresInfo[featureName] = state;
        }

        private global::System.Collections.Generic.Dictionary<string, bool> featuresInfo = new global::System.Collections.Generic.Dictionary<string, bool>(global::System.StringComparer.OrdinalIgnoreCase);
    }

}
