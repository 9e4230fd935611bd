/*
 * Swaps an extensibility result for a replacement when the server lacks the feature tied to it. A
 * static table maps each feature to the results it replaces. GetSupportedResult walks the table,
 * skips features reported as supported, and returns the first replacement it finds; if none
 * applies it returns the result unchanged.
 */
using System.Collections.Generic;
using ZentaNor.Client.COM;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.Extensibility.Helpers
{
	public static class ExtensibilityResultExtensionMethods
	{
		private static Dictionary<AvailableExtensibilityFeature, Dictionary<ExtensibilityResult, ExtensibilityResult>>
			extensibilityFeaturesUnsupportedResultsMap =
				new Dictionary<AvailableExtensibilityFeature, Dictionary<ExtensibilityResult, ExtensibilityResult>>
				{
					{
						AvailableExtensibilityFeature.RealignmentProfileHttpRequest, new Dictionary<ExtensibilityResult, ExtensibilityResult>
						{
							{ExtensibilityResult.RealignmentNotSupportedByServer, ExtensibilityResult.Exception},
						}
					},
					{
						AvailableExtensibilityFeature.MultitenantOperationsProfileHttpRequest, new Dictionary<ExtensibilityResult, ExtensibilityResult>
						{
							{ExtensibilityResult.MultitenantOperationsNotSupportedByServer, ExtensibilityResult.Cancel},
						}
					},
				};

		public static ExtensibilityResult GetSupportedResult(this ExtensibilityResult extensibilityResult, ISupportedFeaturesInfo supportedFeaturesInfo)
		{
			foreach (var unsupportedFeatureReaction in extensibilityFeaturesUnsupportedResultsMap)
			{
				// A null features info counts as nothing supported, so every mapping applies; e.g.
				// MultitenantOperationsNotSupportedByServer then becomes Cancel.
				if (supportedFeaturesInfo != null && supportedFeaturesInfo.IsFeatureSupported(unsupportedFeatureReaction.Key.ToString()))
					continue;

				if (unsupportedFeatureReaction.Value.ContainsKey(extensibilityResult))
					return unsupportedFeatureReaction.Value[extensibilityResult];
			}
			return extensibilityResult;
		}
	}
}
