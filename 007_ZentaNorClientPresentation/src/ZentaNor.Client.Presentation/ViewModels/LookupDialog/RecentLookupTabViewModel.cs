/*
 * Shows the lookup values last applied for a repository and attribute. They are kept in a static
 * dictionary that lasts for the process and is shared by every instance. Remember puts the newly
 * applied values first, drops older entries with the same keys, and keeps at most 20.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Presentation.Properties;

namespace ZentaNor.Client.Presentation.ViewModels.LookupDialog
{
    /// <summary>
    /// The lookup dialog's tab of the values last applied for the attribute, the latest first.
    /// </summary>
    public class RecentLookupTabViewModel : LookupTabViewModel
    {
        private const int MaxRecentItemsCount = 20;

        /// <summary>
        /// The key joins the repository id and the attribute id with a slash; for example,
        /// repository R and attribute 5 give R/5.
        /// </summary>
        private static readonly ConcurrentDictionary<string, List<LookupItem>> recentItems = new ConcurrentDictionary<string, List<LookupItem>>();

        public RecentLookupTabViewModel(INdFileExplorerAdapter adapter, IMessageProvider messageProvider, IExceptionLogger exceptionLogger)
            : base(adapter, messageProvider, exceptionLogger)
        {
        }

        public override string Header => Resources.RecentTabName;

        public override string AutomationId => "Recent";

        /// <summary>Keeps the values just applied for the attribute at the head of its recent values.</summary>
        public static void Remember(string repositoryId, int attributeId, IEnumerable<LookupItem> appliedItems)
        {
            var applied = appliedItems.ToList();
            // The first Remember for a key stores the applied list as it is. After that, for
            // example, recent [A,B,C] and applied [C,D] give [C,D,A,B]: the older C is dropped by
            // key, and the result is cut to 20. An empty apply leaves the list unchanged.
            recentItems.AddOrUpdate(GetKey(repositoryId, attributeId), applied,
                (key, recent) => applied.Concat(recent.Where(item => applied.All(a => a.Key != item.Key))).Take(MaxRecentItemsCount).ToList());
        }

        protected override Task LoadItemsInternal()
        {
            // Items gets a copy, so it never shares the dictionary's list.
            Items = recentItems.TryGetValue(GetKey(repositoryId, attributeId), out var items) ? items.ToList() : new List<LookupItem>();
            IsEmpty = Items.Count == 0;
            return Task.FromResult(0);
        }

        private static string GetKey(string repositoryId, int attributeId) => repositoryId + "/" + attributeId;
    }
}
