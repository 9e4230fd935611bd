/*
 * Turns a circuit-breaker activity record into bindable display state and two commands: one opens
 * the affected item and one opens the folder that holds it. Initialize must run before the
 * commands are useful. It copies the record's names, path, identifiers and activity captions, then
 * asks the path helper whether each navigation target exists. Each command's can-execute follows
 * its enable flag, and running it logs a user action and passes the resolved full path to the
 * process helper. Subclasses can override the enable checks and the navigation steps.
 */
using System;
using System.Linq;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Properties;
using ReactiveUI;

namespace ZentaNor.SyncClient.ViewModels
{
    public abstract class CircuitBreakerActivityViewModelBase : ReactiveObject
    {
        private readonly IPathHelper pathHelper;
        private readonly INdSyncProcessesHelper processesHelper;
        private readonly IExceptionLogger exceptionLogger;
        private readonly IActionLogger actionLogger;
        private string itemName;
        private string itemPreviousName;
        private string itemPath;
        private string activityType;
        private bool isNavigationToItemEnabled;
        private bool isNavigationToContainerEnabled;

        protected CircuitBreakerActivityViewModelBase(
            IPathHelper pathHelper,
            INdSyncProcessesHelper processesHelper,
            IExceptionLogger exceptionLogger,
            IActionLogger actionLogger)
        {
            this.pathHelper = pathHelper;
            this.processesHelper = processesHelper;
            this.exceptionLogger = exceptionLogger;
            this.actionLogger = actionLogger;
            
            // Observing the flag rather than reading it once lets the command switch on or off
            // whenever Initialize or a subclass sets the property later; the handler is attached
            // through OnExecuteCompletedSafe, which receives the exception logger.
            var itemNavigationEnabledEvaluator = this.WhenAnyValue(vm => vm.IsNavigationToItemEnabled);
            NavigateToItemCommand = ReactiveCommand
                .Create(itemNavigationEnabledEvaluator)
                .OnExecuteCompletedSafe(_ => NavigateToItem(), this.exceptionLogger);

            var containerNavigationEnabledEvaluator = this.WhenAnyValue(vm => vm.IsNavigationToContainerEnabled);
            NavigateToContainerCommand = ReactiveCommand
                .Create(containerNavigationEnabledEvaluator)
                .OnExecuteCompletedSafe(_ => NavigateToContainer(), this.exceptionLogger);
        }

        public Guid Id { get; private set; }

        public string ItemName
        {
            get => itemName;
            protected set => this.RaiseAndSetIfChanged(ref itemName, value);
        }

        public string ItemPreviousName
        {
            get => itemPreviousName;
            protected set => this.RaiseAndSetIfChanged(ref itemPreviousName, value);
        }

        public string ItemPath
        {
            get => itemPath;
            protected set => this.RaiseAndSetIfChanged(ref itemPath, value);
        }

        public string ActivityType
        {
            get => activityType;
            protected set => this.RaiseAndSetIfChanged(ref activityType, value);
        }

        /// <summary>
        /// Unlike the other display properties, this raises no change notification, so bindings see
        /// only the value present when they first read it.
        /// </summary>
        public string SyncItemIdentifier { get; protected set; }

        public bool IsNavigationToItemEnabled
        {
            get => isNavigationToItemEnabled;
            protected set => this.RaiseAndSetIfChanged(ref isNavigationToItemEnabled, value);
        }

        public bool IsNavigationToContainerEnabled
        {
            get => isNavigationToContainerEnabled;
            protected set => this.RaiseAndSetIfChanged(ref isNavigationToContainerEnabled, value);
        }

        public ReactiveCommand<object> NavigateToItemCommand { get; }
        public ReactiveCommand<object> NavigateToContainerCommand { get; }

        /// <summary>
        /// The enable flags are computed last because both checks build paths from ItemPath and
        /// ItemName, which must already hold this activity's values.
        /// </summary>
        protected void Initialize(CircuitBreakerActivityBase circuitBreakerActivity)
        {
            actionLogger.Log(ActionTextHelper.UserActionInitCircuitBreakerActivityWindowsMessage);

            Id = circuitBreakerActivity.UniqueIdentifier;
            ItemName = circuitBreakerActivity.Name;
            ItemPreviousName = circuitBreakerActivity.PreviousName;
            ItemPath = circuitBreakerActivity.Path;
            ActivityType = ConvertActivity(circuitBreakerActivity.Type);
            SyncItemIdentifier = circuitBreakerActivity.SyncItemIdentifier;
            IsNavigationToItemEnabled = CheckIfNavigationToItemEnabled(circuitBreakerActivity);
            IsNavigationToContainerEnabled = CheckIfNavigationToContainerEnabled(circuitBreakerActivity);
        }

        /// <summary>
        /// Deleted or unsynced activities return false without touching the file system; otherwise
        /// the result depends only on IsPathToFile returning non-null for the ItemPath plus
        /// ItemName path.
        /// </summary>
        protected virtual bool CheckIfNavigationToItemEnabled(CircuitBreakerActivityBase circuitBreakerActivity)
        {
            if (circuitBreakerActivity.IsDeleted() || circuitBreakerActivity.IsUnsynced())
            {
                return false;
            }

            return pathHelper.IsPathToFile(GetItemFullPath()) != null;
        }

        /// <summary>
        /// This check ignores deletion state: the folder command is available whenever the
        /// directory at ItemPath exists, even if the item itself is gone.
        /// </summary>
        protected virtual bool CheckIfNavigationToContainerEnabled(CircuitBreakerActivityBase circuitBreakerActivity)
        {
            return pathHelper.DirectoryExists(GetItemContainerFullPath());
        }

        /// <summary>
        /// Both navigation methods log before acting, so the user action is recorded even if the
        /// process call then fails.
        /// </summary>
        protected virtual void NavigateToItem()
        {
            actionLogger.Log(ActionTextHelper.UserActionCircuitBreakerActivityNavigateToItemMessage);

            processesHelper.OpenFolderWithSelectedFile(GetItemFullPath());
        }

        protected virtual void NavigateToContainer()
        {
            actionLogger.Log(ActionTextHelper.UserActionCircuitBreakerActivityNavigateToContainerMessage);

            processesHelper.StartProcess(GetItemContainerFullPath());
        }

        /// <summary>
        /// GetItemFullPath appends ItemName to ItemPath, while GetItemContainerFullPath passes only
        /// ItemPath and so points at the folder holding the item.
        /// </summary>
        protected string GetItemFullPath()
        {
            return pathHelper.GetFileSystemFullPath(ItemPath, ItemName);
        }

        protected string GetItemContainerFullPath()
        {
            return pathHelper.GetFileSystemFullPath(ItemPath);
        }

        /// <summary>
        /// Splits a combined flags value into single flags, maps each to a localized caption, drops
        /// blanks and joins the rest with " &amp; ". For example, Create plus Rename gives the two
        /// captions joined in the order GetIndividualFlags yields them. A value with none of the
        /// five known flags yields an empty string.
        /// </summary>
        private string ConvertActivity(CircuitBreakerActivityType circuitBreakerActivityType)
        {
            var activitySummaryParticles =
                circuitBreakerActivityType.GetIndividualFlags().Select(GetActivityTypeString)
                    .Where(typeString => !string.IsNullOrWhiteSpace(typeString));

            return string.Join(" & ", activitySummaryParticles);
        }

        /// <summary>
        /// Only single known flags match; anything else falls to the empty default, which
        /// ConvertActivity filters out.
        /// </summary>
        private string GetActivityTypeString(CircuitBreakerActivityType activityType)
        {
            switch (activityType)
            {
                case CircuitBreakerActivityType.Update:
                    return Resources.UpdateCircuitBreakerActivityTypeCaption;
                case CircuitBreakerActivityType.Rename:
                    return Resources.RenameCircuitBreakerActivityTypeCaption;
                case CircuitBreakerActivityType.Create:
                    return Resources.CreateCircuitBreakerActivityTypeCaption;
                case CircuitBreakerActivityType.Delete:
                    return Resources.DeleteCircuitBreakerActivityTypeCaption;
                case CircuitBreakerActivityType.Unsync:
                    return Resources.UnsyncCircuitBreakerActivityTypeCaption;
                default:
                    return string.Empty;
            }
        }
    }
}
