/*
 * Schedules repeated calls to an abstract RemoveExpiredFiles using an Rx timer on the injected
 * scheduler. Start stores the folder, user and token, creates the SerialDisposable and books the
 * first run ExpirationCheckInterval seconds from now. StartRemoveFilesByTimer runs under a lock
 * and replaces the pending subscription only when asked to restart or when the new time is
 * earlier. The timer fires RemoveExpiredFiles on the scheduler, and subclasses call
 * StartRemoveFilesByTimer again to book the next run. Stop disposes the timer and resets the due
 * time.
 */
using DecoratorAddin.Attributes;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Interfaces;
using System;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;

namespace ZentaNor.Client.BusinessLogic.FolderCleaners
{
	[Ignore]
	public abstract class BaseFolderCleaner : IFolderCleaner
	{
		#region Fields

		private readonly IScheduler asyncSchedulerInstance;
		private readonly IFolderCleaningSettings folderCleaningSettings;

		private readonly object removeExpiredFilesSync = new object();
		private SerialDisposable removeExpiredFilesTimer;
		/// <summary>
		/// DateTimeOffset.MaxValue means no run is booked, so any real due time compares as
		/// earlier.
		/// </summary>
		private DateTimeOffset removeExpiredFilesDueTime = DateTimeOffset.MaxValue;
		private CancellationToken cancellationToken;

		#endregion Fields

		#region Constructor

		public BaseFolderCleaner(IFolderCleaningSettings folderCleaningSettings, IScheduler asyncSchedulerInstance)
		{
			this.folderCleaningSettings = folderCleaningSettings;
			this.asyncSchedulerInstance = asyncSchedulerInstance;
		}

		#endregion Constructor

		#region Properties

		protected string FolderPath { get; private set; }
		protected string CurrentUserId { get; private set; }

		#endregion Properties

		#region Methods

		public void Start(string folderPath, string userId, CancellationToken cancellationToken)
		{
			this.FolderPath = folderPath;
			this.cancellationToken = cancellationToken;
			this.CurrentUserId = userId;

			this.removeExpiredFilesTimer = new SerialDisposable();
			this.StartRemoveFilesByTimer(DateTime.Now, true);
		}

		public void Stop()
		{
			if (this.removeExpiredFilesTimer != null)
			{
				this.removeExpiredFilesTimer.Dispose();
				this.removeExpiredFilesTimer = null;
				this.removeExpiredFilesDueTime = DateTimeOffset.MaxValue;
			}
		}

		protected abstract void RemoveExpiredFiles(CancellationToken token, string folderPath);

		public void StartRemoveFilesByTimer(DateTime dueTimeLocal, bool restart = false)
		{
			lock (this.removeExpiredFilesSync)
			{
				// Cancellation or a MaxValue request clears the pending subscription, and nothing
				// is booked until a later call.
				if (cancellationToken.IsCancellationRequested || dueTimeLocal == DateTime.MaxValue)
				{
					removeExpiredFilesTimer.NullCheck(timer => timer.Disposable = null);
					this.removeExpiredFilesDueTime = DateTimeOffset.MaxValue;
					return;
				}

				// A due time already in the past is clamped to now, so a late request still waits
				// one full interval rather than firing at once.
				DateTimeOffset localTime =
					dueTimeLocal < DateTime.Now
						? DateTimeOffset.UtcNow
						: new DateTimeOffset(dueTimeLocal);

				// Example: with ExpirationCheckInterval 60 and now 10:05, a request for 10:00
				// yields 10:06, and a request for 10:30 yields 10:31.
				var nextDueTime =
					localTime.AddSeconds(folderCleaningSettings.ExpirationCheckInterval);

				// Without restart, a time later than the booked one is ignored. If 10:06 is
				// booked, a request that yields 10:31 changes nothing.
				if (restart || nextDueTime < this.removeExpiredFilesDueTime)
				{
					// The timer is null before Start and after Stop, so calls made then book
					// nothing.
					if (removeExpiredFilesTimer != null)
					{
						removeExpiredFilesDueTime = nextDueTime;

						// Assigning the SerialDisposable disposes the previous subscription, so at
						// most one timer is pending.
						removeExpiredFilesTimer.Disposable = Observable
							.Timer(removeExpiredFilesDueTime, asyncSchedulerInstance)
							.Subscribe(_ =>
							{
								RemoveExpiredFiles(cancellationToken, FolderPath);
							});
					}
				}
			}
		}

		#endregion Methods
	}
}
