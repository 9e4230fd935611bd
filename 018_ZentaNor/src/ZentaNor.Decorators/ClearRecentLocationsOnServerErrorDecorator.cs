/*
 * After a decorated call returns, if its OperationResult reports ServerError, the first
 * StorageItemInfo among the call's arguments has its Id removed from the recent-locations list
 * through the injected adapter.
 */
using System.Linq;
using DecoratorAddin.Decorators;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Decorators.Contract;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Models;

namespace ZentaNor.Decorators
{
	public class ClearRecentLocationsOnServerErrorDecorator : IClearRecentLocationsOnServerErrorDecorator
	{
		private readonly IRecentLocationsAdapter recentLocationsAdapter;

		public ClearRecentLocationsOnServerErrorDecorator(IRecentLocationsAdapter recentLocationsAdapter)
		{
			this.recentLocationsAdapter = recentLocationsAdapter;
		}

		public void OnExit(CallInformation callInfo, object returnValue)
		{
			var operationResult = (OperationResult)returnValue;
			if (operationResult.Status == OperationStatus.ServerError)
			{
				var arguments = callInfo.MethodArguments;
				// OfType skips null arguments and values of other types, so only the first
				// StorageItemInfo is used. A null argument array leaves storageItem null, and
				// nothing is removed.
				var storageItem = arguments?.OfType<StorageItemInfo>().FirstOrDefault();
				if (storageItem != null)
				{
					recentLocationsAdapter.RemoveRecentLocationFromRecents(storageItem.Id);
				}
			}
		}
	}
}
