using System;
using System.Windows.Media.Imaging;
using ZentaNor.Client.Presentation.Tools;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation
{
    public abstract partial class ItemViewModel
    {
        /// <param name="lazyLoadChildren">The item has children that are loaded when it is expanded: it shows an expander and holds a wait item until then.</param>
        protected ItemViewModel(Boolean lazyLoadChildren)
            : this(lazyLoadChildren, false)
        {
        }

        protected ItemViewModel(Boolean lazyLoadChildren, Boolean isExpanded)
        {
            children = new SynchronizedObservableCollection<ItemViewModel>(RxApp.MainThreadScheduler);
            children.CollectionChanged += Children_CollectionChanged;
            image = new Lazy<BitmapSource>(() => CreateImage(true));
            largeImage = new Lazy<BitmapSource>(() => CreateImage(false));
            IsVisible = true;
            IsExpanderVisible = lazyLoadChildren;
            if (lazyLoadChildren)
            {
                AddWaitItem();
            }

            IsExpanded = isExpanded;
        }
    }
}
