/*
 * Represents the root "Home" node. It has no model and no parent. Its children come from the
 * adapter's home content, filtered by DocumentTypeFilter, and its name comes from a resource
 * string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using Microsoft.Practices.Unity;
using ZentaNor.Client.Common.Interfaces;
using ZentaNor.Client.Common.Models;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Rest.Client;

namespace ZentaNor.Client.Presentation.ViewModels
{
    public class HomeItemViewModel : ItemViewModel
    {
        /// <summary>
        /// This fixed id is used because the node has no model that could supply one.
        /// </summary>
        private const string ID = "Home";
        private readonly INdFileExplorerAdapter adapter;

        public HomeItemViewModel(IUnityContainer container, INdFileExplorerAdapter adapter)
            : base(container, adapter, null, null, true)
        {
            this.adapter = adapter;
        }

        protected override Task<List<StorageItemInfo>> GetChildrenModels(bool includeNonContainerItems, string operationId)
        {
            // The call runs on a background task. The home content arrives as named groups; the
            // group names (Item1) are dropped and the group lists are concatenated in order. The
            // includeNonContainerItems and operationId arguments are ignored here.
            return Task.Factory.StartNew(() => adapter.GetHomeContent(DocumentTypeFilter).ToResult(new List<Tuple<string, List<StorageItemInfo>>>()).SelectMany(pair => pair.Item2).ToList());
        }
        protected override BitmapSource CreateImage(bool smallIcon) => null;
        public override string Id => ID;
        public override string Name => Resources.HomeTitle;

    }
};
