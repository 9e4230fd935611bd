/*
 * Builds view models for long-path items, documents, suspicious activities and circuit-breaker
 * activities. Each one is resolved from the Unity container, so its dependencies are injected, and
 * is then initialized with the given model.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Unity;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Models;
using ZentaNor.SyncClient.Infrastructure;
using ZentaNor.SyncClient.ViewModels.Factories;

namespace ZentaNor.SyncClient.ViewModels
{
    public class ViewModelFactory : ICircuitBreakerViewModelFactory
    {
        private readonly IUnityContainer container;

        public ViewModelFactory(IUnityContainer container)
        {
            this.container = container;
        }

        /// <summary>
        /// A null item returns null. Otherwise IsContainer picks the container or the document
        /// subclass, and both are initialized the same way.
        /// </summary>
        public LongPathItemViewModel CreateLongPathItemViewModel(LongPathItem longPathItem)
        {
            if (longPathItem == null)
                return null;

            LongPathItemViewModel longPathItemViewModel;

            if (longPathItem.IsContainer)
            {
                longPathItemViewModel = container.Resolve<ContainerLongPathItemViewModel>();
            }
            else
            {
                longPathItemViewModel = container.Resolve<DocumentLongPathItemViewModel>();
            }

            longPathItemViewModel.Initialize(longPathItem);

            return longPathItemViewModel;
        }

        public NdItemViewModel CreateNdItemViewModel(NdDocumentStat ndDocumentInfo, IEnumerable<SyncItem> syncItems)
        {
            // Pairs the document with the first sync item whose EnvelopeId equals its Envelope by
            // ordinal comparison. If none matches, NdItem receives null.
            var syncItem = syncItems.FirstOrDefault(i => string.Equals(i.EnvelopeId, ndDocumentInfo.Envelope));
            var pathHelper = container.Resolve<IPathHelper>();
            var ndItem = new NdItem(ndDocumentInfo, syncItem, pathHelper);

            return container.Resolve<NdItemViewModel>().Initialize(ndItem);
        }

        /// <summary>
        /// Resolved fresh from the container and initialized in one chained call.
        /// </summary>
        public SuspiciousActivityViewModel CreateSuspiciousActivityViewModel(CircuitBreakerSuspiciousActivity suspiciousActivity)
        {
            return container.Resolve<SuspiciousActivityViewModel>().Initialize(suspiciousActivity);
        }

        public CircuitBreakerActivityViewModel CreateCircuitBreakerActivityViewModel(CircuitBreakerActivity circuitBreakerActivity)
        {
            return container.Resolve<CircuitBreakerActivityViewModel>().Initialize(circuitBreakerActivity);
        }
    }
}
