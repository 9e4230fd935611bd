using ZentaNor.Client.Presentation.Tools;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels.ActivityCenter
{
    /// <summary>
    /// A column of the activity center's Home tab: its sections, and the rows it shows (each section header followed by
    /// its entries).
    /// </summary>
    public class HomeColumnViewModel : ViewModelReactiveObject
    {
        private int number;

        public HomeColumnViewModel()
        {
            Sections = new SynchronizedObservableCollection<HomeSectionItemViewModel>(RxApp.MainThreadScheduler);
            ItemsCollection = new SynchronizedObservableCollection<DocumentListItem>(RxApp.MainThreadScheduler);
        }

        public int Number
        {
            get => number;
            set => this.RaiseAndSetIfChanged(ref number, value);
        }

        public SynchronizedObservableCollection<HomeSectionItemViewModel> Sections { get; }

        public SynchronizedObservableCollection<DocumentListItem> ItemsCollection { get; }
    }
}
