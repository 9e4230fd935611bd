/*
 * Unity interception handler, attached through the attribute below, that lets the intercepted call
 * run first. If the call finished without an exception and its OperationResult status is
 * LocationNotFound, it removes that location's Id from the recent locations. The location is the
 * StorageItemInfo passed as an argument.
 */
using System.Linq;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Unity.InterceptionExtension;
using ZentaNor.Client.Common.Interfaces;
using ZentaNor.Client.Common.Models;
using ZentaNor.Rest.Client;

namespace ZentaNor.Client.Common.Infrastructure
{
    public class ClearRecentLocationsOnServerErrorAttribute : HandlerAttribute
    {
        public override ICallHandler CreateHandler(IUnityContainer container)
        {
            // Order 3 positions this handler among the other interception handlers by their Order
            // values.
            return new ClearRecentLocationsOnServerErrorHandler(container) { Order = 3 };
        }
    }

    public class ClearRecentLocationsOnServerErrorHandler : ICallHandler
    {
        private readonly IUnityContainer container;

        public ClearRecentLocationsOnServerErrorHandler(IUnityContainer container)
        {
            this.container = container;
        }

        public IMethodReturn Invoke(IMethodInvocation input, GetNextHandlerDelegate getNext)
        {
            // The rest of the pipeline and the target run first, so the status can be inspected
            // afterward.
            var result = getNext()(input, getNext);
            
            if (result.Exception == null)
            {
                // Assumes the intercepted method returns an OperationResult; the cast runs for
                // every call that did not throw.
                var operationResult = (OperationResult)result.ReturnValue;

                if (OperationStatus.LocationNotFound == operationResult.Status)
                {
                    // The first argument of type StorageItemInfo is taken as the missing location;
                    // with none, nothing is removed.
                    var location = input.Arguments.OfType<StorageItemInfo>().FirstOrDefault();
                    if (location != null)
                    {
                        // Resolved from the container on each matching call rather than held as a
                        // field.
                        var recentLocationsAdapter = container.Resolve<IRecentLocationsAdapter>();
                        recentLocationsAdapter.RemoveRecentLocationFromRecents(location.Id);
                    }
                }
            }
            return result;
        }

        public int Order { get; set; }
    }
}
