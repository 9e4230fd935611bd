/*
 * Bundles the navigation parameters and cancellation token for one item-loading run into a single
 * object.
 */
using System.Threading;
using ReactiveUI;
using System.Reactive.Linq;
using ZentaNor.Client.Common;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Client.Presentation.Tools;

namespace ZentaNor.Client.Presentation.ViewModels
{
    public class ItemsLoadingProcessInfo
    {
        public NavigatingInfoParams NavigatingInfoParams;
        /// <summary>
        /// Both are plain public fields with no checks, so either may be left at its default.
        /// </summary>
        public CancellationToken CancellationToken;
    }
}
