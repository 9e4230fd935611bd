/*
 * Keeps per-user synchronization state for prediction local caching: a next synchronization time
 * stored as a tick string, and the result of the last run. The readers and the delete find the
 * current user through IUserAdapter and block on its task. The writer instead takes the user id
 * from its caller, so both sides must use the same id for reads to find the row. Each call opens
 * its own unit of work and is wrapped by the shared trace decorator, which decides whether
 * exceptions are rethrown or absorbed into a default result.
 */
using System;
using System.Reflection;
using DecoratorAddin.Decorators;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Dal;
using ZentaNor.Client.Dal.Entities;
using ZentaNor.Decorators.Contract;
using ZentaNor.IoC.Interfaces;

namespace ZentaNor.Client.Common.Infrastructure
{
	/// <summary>
	/// The prediction local caching synchronization adapter.
	/// </summary>
	public class PredictionLocalCachingSynchronizationAdapter : IPredictionLocalCachingSynchronizationAdapter
	{
		#region Declarations
		private static readonly Lazy<ITraceLogCallDecorator> ITraceLogCallDecorator
			= new Lazy<ITraceLogCallDecorator>(DecoratorFactories.DefaultFactory.GetDecorator<ITraceLogCallDecorator>);

		private readonly IInjectionContainer container;
		/// <summary>
		/// Supplies the row key for the reads and the delete; SetSynchronizationData does not use
		/// it.
		/// </summary>
		private readonly IUserAdapter userAdapter;
		#endregion

		#region Constructor
		/// <summary>
		/// Initializes a new instance of the <see cref="PredictionLocalCachingSynchronizationAdapter" /> class.
		/// </summary>
		public PredictionLocalCachingSynchronizationAdapter(IInjectionContainer container, IUserAdapter userAdapter)
		{
			this.container = container;
			this.userAdapter = userAdapter;
		}
		#endregion Constructor

		#region Public Methods

		/// <summary>
		/// The get next sync date.
		/// </summary>
		/// <returns>The <see cref="Nullable{DateTime}"/>.</returns>
		public DateTime? GetNextSyncDate()
		{
			DateTime? result = default;
			CallInformation callInformation = new CallInformation
			{
				Instance = this,
				Method = MethodBase.GetCurrentMethod()
			};
			try
			{
				callInformation.MethodArguments = new object[] { };
				ITraceLogCallDecorator.Value.OnEntry(callInformation);
				using var uow = container.Resolve<IUnitOfWork>();
				DateTime? nextSyncDate = null;
				// .Result blocks the calling thread until the user id task completes. A faulted
				// task surfaces as an AggregateException in the catch below.
				var userId = userAdapter.GetCurrentUserId().Result;
				var synchronizationDate = uow.PredictionLocalCachingSynchronizationRepository
					.GetById(userId)?.SynchronizationDate;
				// When there is no row, or the row has a null date, the method returns null.
				if (synchronizationDate != null)
				{
					// The stored string is read as a count of UTC ticks: "864000000000" becomes
					// one day after DateTime.MinValue. A non-numeric string makes long.Parse throw
					// FormatException, which goes to the decorator.
					nextSyncDate = new DateTime(long.Parse(synchronizationDate), DateTimeKind.Utc);
				}   
				result = nextSyncDate;
			}
			catch (Exception exception)
			{
				if (!ITraceLogCallDecorator.Value.OnException(callInformation, exception))
				{
					throw;
				}
			}

			ITraceLogCallDecorator.Value.OnExit(callInformation, result);
			return result;
		}
		/// <summary>
		/// The get last synchronization result.
		/// </summary>
		/// <returns>The <see cref="PredictionLocalCachingSynchronizationResult"/>.</returns>
		public PredictionLocalCachingSynchronizationResult GetLastSynchronizationResult()
		{
			PredictionLocalCachingSynchronizationResult result = default;
			CallInformation callInformation = new CallInformation
			{
				Instance = this,
				Method = MethodBase.GetCurrentMethod()
			};
			try
			{
				callInformation.MethodArguments = new object[] { };
				ITraceLogCallDecorator.Value.OnEntry(callInformation);
				using var uow = container.Resolve<IUnitOfWork>();
				var userId = userAdapter.GetCurrentUserId().Result;
				// A missing row maps to None, so a user with no stored row and a user whose row
				// was deleted look the same.
				result = uow.PredictionLocalCachingSynchronizationRepository
					.GetById(userId)?.LastSynchronizationResult ?? PredictionLocalCachingSynchronizationResult.None;
			}
			catch (Exception exception)
			{
				if (!ITraceLogCallDecorator.Value.OnException(callInformation, exception))
				{
					throw;
				}
			}

			ITraceLogCallDecorator.Value.OnExit(callInformation, result);
			return result;
		}

		/// <summary>
		/// The set synchronization data.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <param name="nextSyncDate">The next sync date.</param>
		/// <param name="synchronizationResult">The synchronization result.</param>
		public void SetSynchronizationData(string userId, string nextSyncDate, PredictionLocalCachingSynchronizationResult synchronizationResult)
		{
			CallInformation callInformation = new CallInformation
			{
				Instance = this,
				Method = MethodBase.GetCurrentMethod()
			};
			try
			{
				callInformation.MethodArguments = new object[] { userId, nextSyncDate, synchronizationResult };
				ITraceLogCallDecorator.Value.OnEntry(callInformation);
				using var uow = container.Resolve<IUnitOfWork>();
				// Writes a row keyed by the given userId. nextSyncDate is stored as given, and
				// GetNextSyncDate later parses it as a tick count, so callers must pass that
				// format.
				uow.PredictionLocalCachingSynchronizationRepository.Upsert(new PredictionLocalCachingSyncronizationEntity
				{
					UserId = userId,
					SynchronizationDate = nextSyncDate,
					LastSynchronizationResult = synchronizationResult
				});
			}
			catch (Exception exception)
			{
				if (!ITraceLogCallDecorator.Value.OnException(callInformation, exception))
				{
					throw;
				}
			}

			// OnExit receives default because the method returns nothing.
			ITraceLogCallDecorator.Value.OnExit(callInformation, default);
		}


		/// <summary>
		/// The delete synchronization data.
		/// </summary>
		public void DeleteNextSyncDate()
		{
			CallInformation callInformation = new CallInformation
			{
				Instance = this,
				Method = MethodBase.GetCurrentMethod(),
			};
			try
			{
				callInformation.MethodArguments = new object[] { };
				ITraceLogCallDecorator.Value.OnEntry(callInformation);
				using var uow = container.Resolve<IUnitOfWork>();
				var userId = userAdapter.GetCurrentUserId().Result;
				// Deletes the whole row, so the last synchronization result is cleared along with
				// the date. Afterwards GetLastSynchronizationResult reports None and
				// GetNextSyncDate returns null.
				uow.PredictionLocalCachingSynchronizationRepository.Delete(userId);
			}
			catch (Exception exception)
			{
				if (!ITraceLogCallDecorator.Value.OnException(callInformation, exception))
				{
					throw;
				}
			}

			ITraceLogCallDecorator.Value.OnExit(callInformation, default);
		}
		#endregion Public Methods
	}
}
