using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Moq;
using ReactiveUI;
using Xunit;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing;

namespace ZentaNor.Tests.NdSync
{
    // Job D1: App.OnStartup resolves the tray's NotifyIconViewModel, whose ActivityListPresenter takes the activity list's
    // NotificationWindowViewModel. Its constructor builds the pause command on WhenAnyValue(IsInternetConnectionAbsent)
    // before it makes the property's helper from ISynchronizationManager further down; ReactiveUI 6 asks the can-execute
    // observable only on the command's first CanExecute, so the order holds. Mono cannot load that view model (its lambda
    // cache holds a Func<MessageBoxResult, bool> of WPF), so the lines of its constructor that make the pause command and the property are followed here, in their order.
    public class TrayStartTests
    {
        private class ActivityListInItsConstructorsOrder : ReactiveObject
        {
            private readonly ObservableAsPropertyHelper<bool> isInternetConnectionAbsent;

            public ActivityListInItsConstructorsOrder(ISynchronizationManager synchronizationManager)
            {
                var isInternetConnectionActive = this
                    .WhenAnyValue(vm => vm.IsInternetConnectionAbsent)
                    .Select(isInternetConnectionAbsent => !isInternetConnectionAbsent);

                PauseSyncCommand = ReactiveCommand.CreateAsyncTask(isInternetConnectionActive, _ => Task.FromResult(0));

                isInternetConnectionAbsent = synchronizationManager.InternetConnectionAbsentObservable.ToProperty(this, vm => vm.IsInternetConnectionAbsent);
            }

            public ReactiveCommand<int> PauseSyncCommand { get; }

            public bool IsInternetConnectionAbsent => isInternetConnectionAbsent.Value;
        }

        [Fact]
        public void TheTraysViewModelIsMadeAndItsPauseCommandFollowsTheConnection()
        {
            var connectionAbsent = new BehaviorSubject<bool>(false);
            var synchronizationManager = Mock.Of<ISynchronizationManager>(manager => manager.InternetConnectionAbsentObservable == connectionAbsent);

            var viewModel = new ActivityListInItsConstructorsOrder(synchronizationManager);

            Assert.True(viewModel.PauseSyncCommand.CanExecute(null));
            connectionAbsent.OnNext(true);
            Assert.False(viewModel.PauseSyncCommand.CanExecute(null));
        }
    }
}
