/*
 * Wires the tree's reactive pipelines. Repository loading runs on the injected scheduler, and its
 * result is handled on the UI thread. The path command passes each value to PathProcessResult. The
 * add-folder command's enablement follows the selected directory through a background permission
 * check. Each command and subscription created here is tied to the view model's disposal through
 * DisposeWith.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.ViewModels.ItemContent;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation;
using ZentaNor.IoC.Interfaces;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels
{
    public abstract partial class BaseNavigationTreeViewModel
    {
        /// <summary>
        /// Makes the navigation tree: the repositories are loaded on the pool when <c>loadRepositories</c> runs, then
        /// the path to navigate to is walked (<see cref="LoadPath" />); a folder can be added under the location shown
        /// when the user may, and a workspace can be picked to go to.
        /// </summary>
        protected BaseNavigationTreeViewModel(IInjectionContainer container,
            INdFileExplorerAdapter adapter,
            ViewModelFactory viewModelFactory,
            IDialogFactory dialogFactory,
            IExceptionLogger exceptionLogger,
            IScheduler asyncSchedulerInstance,
            IItemContentProvider<ItemViewModel> itemContentProvider,
            ICabinetManagementAdapter cabinetManagementAdapter)
            : base(exceptionLogger)
        {
            this.container = container;
            ndFileExplorerAdapter = adapter;
            this.viewModelFactory = viewModelFactory;
            this.dialogFactory = dialogFactory;
            this.asyncSchedulerInstance = asyncSchedulerInstance;
            this.itemContentProvider = itemContentProvider;
            this.cabinetManagementAdapter = cabinetManagementAdapter;

            // The handler is attached before any load can run, so the first repositories added
            // already raise it.
            repositoryViewModels = new SynchronizedObservableCollection<ItemViewModel>(RxApp.MainThreadScheduler);
            repositoryViewModels.CollectionChanged += RepositoryViewModels_CollectionChanged;

            var loadRepositoriesCommand = ReactiveCommand.Create().DisposeWith(this);
            // OfType drops executions whose parameter is not an ItemsLoadingProcessInfo. Switch
            // keeps only the newest GetRepositories run, so an older result that arrives late is
            // discarded. The loading flag is cleared on the UI thread before the result reaches
            // RepositoriesProcessResult.
            loadRepositoriesCommand
                .OfType<ItemsLoadingProcessInfo>()
                .Do(_ => SetRepositoriesLoading(true))
                .Select(info => Observable.Start(() => GetRepositories(info), asyncSchedulerInstance))
                .Switch()
                .ObserveOnUI()
                .Do(_ => SetRepositoriesLoading(false))
                .SubscribeSafe(RepositoriesProcessResult, exceptionLogger)
                .DisposeWith(this);
            // Only the command is kept; executing it with an ItemsLoadingProcessInfo starts the
            // pipeline above.
            loadRepositories = loadRepositoriesCommand;

            LoadPath = ReactiveCommand.Create().DisposeWith(this);
            LoadPath.SubscribeSafe(PathProcessResult, exceptionLogger).DisposeWith(this);

            // IsLoadFinished becomes true on the first execution, and nothing in this constructor
            // sets it back.
            LoadFinished = ReactiveCommand.Create()
                .OnExecuteCompleted(_ => IsLoadFinished = true)
                .DisposeWith(this);

            // Each change of PopulatedDirectory, including a change to null, starts a new check on
            // the scheduler. Switch drops older checks, so the button follows only the latest
            // selection.
            var canAddFolder = this.WhenAnyValue(viewModel => viewModel.PopulatedDirectory)
                .Do(_ => IsAddFolderCalculating = true)
                .Select(directory => Observable.Start(() => CheckLocationAndPermissions(directory), asyncSchedulerInstance))
                .Switch()
                .ObserveOnUI()
                .Do(result =>
                {
                    // The tooltip is shown only when Item1 is true and Item2 is false. For
                    // example, (true, false, "text") shows "text", while (true, true, "text")
                    // clears it.
                    AddFolderTooltip = result.Item1 && !result.Item2 ? result.Item3 : null;
                    // Cleared in the same UI-thread step as the tooltip, so the busy state and the
                    // tooltip change together.
                    IsAddFolderCalculating = false;
                })
                .Select(result => result.Item2);
            // The command can run only while Item2 of the latest check is true.
            AddNewFolder = ReactiveCommand.Create(canAddFolder)
                .OnExecuteCompletedSafe(_ => OnAddNewFolder(), exceptionLogger)
                .DisposeWith(this);

            // Has no can-execute condition, so it is always enabled.
            GoToWorkspaceCommand = ReactiveCommand.Create()
                .OnExecuteCompletedSafe(_ => OnOpenSelectWorkspaceWindow(), exceptionLogger)
                .DisposeWith(this);
        }
    }
}
