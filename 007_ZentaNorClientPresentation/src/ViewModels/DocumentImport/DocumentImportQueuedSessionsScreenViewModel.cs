/*
 * Keeps ImportSessionItems, whose count drives IsSessionsQueueEmpty and the clear-button state
 * through a single subscription. LoadSessionsQueue rebuilds the list from the session manager, and
 * AddItemToSessionsQueue appends one session. Clear, which Dispose also calls, disposes each item
 * view model before emptying the list. The three commands are created here with no handlers
 * attached.
 */
using System;
using System.Linq;
using System.Threading;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.DocumentImport.Contracts.Interfaces;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels.DocumentImport
{
    /// <summary>
    /// The import tab's queue of import sessions (multiple sessions mode): the sessions queued by the user, oldest first,
    /// and the commands to start a new session, see a finished session's result and delete or cancel a session.
    /// </summary>
    public class DocumentImportQueuedSessionsScreenViewModel : ViewModelReactiveObject
    {
        private readonly IImportSessionManager importSessionManager;
        private readonly ViewModelFactory viewModelFactory;
        private bool isLoading;
        /// <summary>
        /// Starts true to match the empty list, since CountChanged only reports later changes.
        /// </summary>
        private bool isSessionsQueueEmpty = true;
        private bool isOnlineMode;
        private bool isClearButtonEnabled;

        public DocumentImportQueuedSessionsScreenViewModel(IImportSessionManager importSessionManager, ViewModelFactory viewModelFactory,
            IExceptionLogger exceptionLogger)
        {
            this.importSessionManager = importSessionManager;
            this.viewModelFactory = viewModelFactory;

            ImportSessionItems = new ReactiveList<DocumentImportSessionItemViewModel>();
            // Runs on every add, remove and clear, so the empty flag and the clear button follow
            // the list without callers updating them.
            ImportSessionItems.CountChanged.SubscribeSafe(count =>
            {
                IsSessionsQueueEmpty = count == 0;
                InvalidateClearButtonState();
            }, exceptionLogger).DisposeWith(this);

            // No can-execute condition is given, and no handler is attached in this class.
            CreateNewSessionCommand = ReactiveCommand.Create().DisposeWith(this);
            ViewSessionResultCommand = ReactiveCommand.Create().DisposeWith(this);
            DeleteOrCancelSessionCommand = ReactiveCommand.Create().DisposeWith(this);
        }

        public ReactiveList<DocumentImportSessionItemViewModel> ImportSessionItems { get; }

        public IReactiveCommand<object> CreateNewSessionCommand { get; }

        public IReactiveCommand<object> ViewSessionResultCommand { get; }

        public IReactiveCommand<object> DeleteOrCancelSessionCommand { get; }

        public bool IsLoading
        {
            get => isLoading;
            set => this.RaiseAndSetIfChanged(ref isLoading, value);
        }

        public bool IsSessionsQueueEmpty
        {
            get => isSessionsQueueEmpty;
            private set => this.RaiseAndSetIfChanged(ref isSessionsQueueEmpty, value);
        }

        public bool IsOnlineMode
        {
            get => isOnlineMode;
            set => this.RaiseAndSetIfChanged(ref isOnlineMode, value);
        }

        public bool IsClearButtonEnabled
        {
            get => isClearButtonEnabled;
            private set => this.RaiseAndSetIfChanged(ref isClearButtonEnabled, value);
        }

        /// <summary>Shows the user's queued sessions, oldest first.</summary>
        public void LoadSessionsQueue(string userId, CancellationToken cancellationToken)
        {
            // The flag is reset in the finally block, so it is cleared even when the load is
            // cancelled or fails.
            IsLoading = true;
            try
            {
                // The old item view models are disposed first, so reloading does not duplicate
                // sessions.
                Clear();
                // Sessions without QueuedDateUtc are skipped. The rest are sorted ascending, so a
                // session queued at 09:00 comes before one queued at 10:00.
                foreach (var session in importSessionManager.GetUserSessions(userId)
                             .Where(session => session.QueuedDateUtc.HasValue)
                             .OrderBy(session => session.QueuedDateUtc))
                {
                    // Checked per session; items added before cancellation stay in the list.
                    cancellationToken.ThrowIfCancellationRequested();
                    ImportSessionItems.Add(viewModelFactory.CreateDocumentImportSessionItemViewModel(session));
                }
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>Adds the session just queued to the end of the queue.</summary>
        public void AddItemToSessionsQueue(string userId, Guid sessionId, CancellationToken cancellationToken)
        {
            // A null result adds nothing.
            var session = importSessionManager.GetSession(userId, sessionId, cancellationToken);
            if (session != null)
            {
                // Appended without re-sorting, which keeps the oldest-first order only if this
                // session was queued after all the others.
                ImportSessionItems.Add(viewModelFactory.CreateDocumentImportSessionItemViewModel(session));
            }
        }

        /// <summary>
        /// Enabled as soon as any one item is Completed. It is public because the count
        /// subscription covers adds and removes, not state changes.
        /// </summary>
        public void InvalidateClearButtonState()
        {
            IsClearButtonEnabled = ImportSessionItems.Any(item => item.SessionState == DocumentImportSessionItemState.Completed);
        }

        public void Clear()
        {
            // Iterates over a copy, then empties the list once, so each view model is disposed
            // exactly once before removal.
            foreach (var item in ImportSessionItems.ToList())
            {
                item.Dispose();
            }

            ImportSessionItems.Clear();
        }

        public override void Dispose()
        {
            // Items are disposed before the base dispose runs.
            Clear();
            base.Dispose();
        }
    }
}
