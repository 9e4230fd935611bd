/*
 * Models one group in a grouped list as a live, filtered and optionally ordered view of a shared
 * source list, together with a header, an automation id and an expanded flag. Count and IsEmpty
 * follow the derived list, and their updates are delivered on the main thread scheduler.
 */
using System;
using ReactiveUI;
using System.Reactive.Linq;

namespace ZentaNor.Client.Presentation.ViewModels.GroupedList
{
    public class GroupViewModel<TItem> : ViewModelReactiveObject
    {
        private readonly ObservableAsPropertyHelper<bool> isEmptyPropertyHelper;
        private readonly ObservableAsPropertyHelper<int> countPropertyHelper;

        private IReactiveDerivedList<TItem> items;
        private string header;
        private string automationId;
        private bool isExpanded;

        public GroupViewModel(
            string header,
            string automationId,
            IReactiveList<TItem> source,
            Func<TItem, bool> filter,
            Func<TItem, TItem, int> orderer = null,
            bool isExpanded = true)
        {
            Header = header;
            AutomationId = automationId;
            IsExpanded = isExpanded;
            // The identity selector keeps the source items themselves, so the filter alone decides
            // membership and the orderer, which may be null, decides their order.
            Items = source.CreateDerivedCollection(x => x, filter, orderer, scheduler: RxApp.MainThreadScheduler);

            // Defer together with Concat emits the count at the moment of subscription before any
            // later changes, so Count is correct even if the list never changes afterwards. Until
            // that first value is delivered, Count reads 0.
            Observable.Concat(Observable.Defer(() => Observable.Return(Items.Count)), Items.CountChanged)
                .ToProperty(this, vm => vm.Count, out countPropertyHelper, 0, RxApp.MainThreadScheduler);

            // The same pattern drives IsEmpty, which starts as true until the current emptiness
            // value arrives on the main thread.
            Observable.Concat(Observable.Defer(() => Observable.Return(Items.IsEmpty)), Items.IsEmptyChanged)
                .ToProperty(this, vm => vm.IsEmpty, out isEmptyPropertyHelper, true, RxApp.MainThreadScheduler);
        }

        public string Header
        {
            get => header;
            set => this.RaiseAndSetIfChanged(ref header, value);
        }
        
        public string AutomationId
        {
            get => automationId;
            set => this.RaiseAndSetIfChanged(ref automationId, value);
        }

        public bool IsExpanded
        {
            get => isExpanded;
            set => this.RaiseAndSetIfChanged(ref isExpanded, value);
        }

        public IReactiveDerivedList<TItem> Items
        {
            get => items;
            private set => this.RaiseAndSetIfChanged(ref items, value);
        }

        public int Count => countPropertyHelper.Value;

        public bool IsEmpty => isEmptyPropertyHelper.Value;
    }
}
