/*
 * Reads and writes SyncContainerOperation rows, opening a separate storage from the provider for
 * each call and disposing it before returning. Any exception is logged and swallowed: reads then
 * give an empty list, null or false, and writes leave the database unchanged. Because each storage
 * is short-lived, returned entities are detached, so the delete methods that take entities first
 * reattach them before removal.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.SyncClient.Common.DAL.Models;

namespace ZentaNor.SyncClient.Common.DAL
{
	public class SyncContainerOperationsAdapter : ISyncContainerOperationsAdapter
	{
		private readonly IExceptionLogger exceptionLogger;
		private readonly INdSyncStorageProvider ndSyncStorageProvider;

		public SyncContainerOperationsAdapter(IExceptionLogger exceptionLogger, INdSyncStorageProvider ndSyncStorageProvider)
		{
			this.exceptionLogger = exceptionLogger;
			this.ndSyncStorageProvider = ndSyncStorageProvider;
		}

		public IEnumerable<SyncContainerOperation> GetUserSyncContainerOperations(string userId)
		{
			try
			{
				using (var dbContext = ndSyncStorageProvider.GetNdSyncStorage())
				{
					// ToList runs the query before the storage is disposed; returning the bare
					// query would fail when it is enumerated later.
					return dbContext.SyncContainerOperations.Where(o => o.UserId == userId).ToList();
				}
			}
			catch (Exception ex)
			{
				this.exceptionLogger.Log(ex);
				return Enumerable.Empty<SyncContainerOperation>();
			}
		}

		public SyncContainerOperation GetSyncContainerOperationById(string syncContainerOperationId, string userId)
		{
			try
			{
				using (var dbContext = ndSyncStorageProvider.GetNdSyncStorage())
				{
					// Find takes key values in the model's key order, here user id first and then
					// operation id, and returns null when no row matches.
					return dbContext.SyncContainerOperations.Find(userId, syncContainerOperationId);
				}
			}
			catch (Exception ex)
			{
				this.exceptionLogger.Log(ex);
				return null;
			}
		}

		public void SaveContainerOperation(SyncContainerOperation containerOperation)
		{
			try
			{
				using (var dbContext = ndSyncStorageProvider.GetNdSyncStorage())
				{
					dbContext.SyncContainerOperations.Add(containerOperation);
					dbContext.SaveChanges();
				}
			}
			catch (Exception ex)
			{
				this.exceptionLogger.Log(ex);
			}
		}

		public void DeleteContainerOperation(SyncContainerOperation containerOperation)
		{
			try
			{
				using (var dbContext = ndSyncStorageProvider.GetNdSyncStorage())
				{
					// The entity comes from another, already disposed storage, so it must be
					// attached before Remove can mark it deleted.
					dbContext.SyncContainerOperations.Attach(containerOperation);
					dbContext.SyncContainerOperations.Remove(containerOperation);
					dbContext.SaveChanges();
				}
			}
			catch (Exception ex)
			{
				this.exceptionLogger.Log(ex);
			}
		}

		public void DeleteContainerOperation(string containerOperationId, string userId, bool isAddToSynchronization)
		{
			try
			{
				using (var dbContext = ndSyncStorageProvider.GetNdSyncStorage())
				{
					// A row is deleted only when id, user and the AddToSynchronization flag all
					// match; otherwise nothing happens.
					var containerOperation = dbContext.SyncContainerOperations
						.FirstOrDefault(o =>
							(o.Id == containerOperationId) &&
							(o.UserId == userId) &&
							(o.AddToSynchronization == isAddToSynchronization));

					if (containerOperation != null)
					{
						dbContext.SyncContainerOperations.Remove(containerOperation);
						dbContext.SaveChanges();
					}
				}
			}
			catch (Exception ex)
			{
				this.exceptionLogger.Log(ex);
			}
		}

		public void SetAddToSynchronization(string containerOperationId, string userId, bool addToSynchronization)
		{
			try
			{
				using (var dbContext = ndSyncStorageProvider.GetNdSyncStorage())
				{
					var containerOperation = dbContext.SyncContainerOperations.Find(userId, containerOperationId);
					if (containerOperation != null)
					{
						// The entity returned by Find is tracked, so changing the property is
						// enough for SaveChanges to write it.
						containerOperation.AddToSynchronization = addToSynchronization;
						dbContext.SaveChanges();
					}
				}
			}
			catch (Exception ex)
			{
				this.exceptionLogger.Log(ex);
			}
		}

		public void DeleteUserSyncContainerOperations(string userId)
		{
			try
			{
				using (var dbContext = ndSyncStorageProvider.GetNdSyncStorage())
				{
					// The query runs when RemoveRange enumerates it, loading every row of the user
					// for deletion; with no rows, SaveChanges has nothing to do.
					var containerOperations = dbContext.SyncContainerOperations.Where(o => o.UserId == userId);
					dbContext.SyncContainerOperations.RemoveRange(containerOperations);
					dbContext.SaveChanges();
				}
			}
			catch (Exception ex)
			{
				this.exceptionLogger.Log(ex);
			}
		}

		public void DeleteSyncContainerOperations(IEnumerable<SyncContainerOperation> syncContainerOperations)
		{
			// An empty sequence returns without opening storage; the sequence is enumerated again
			// below, so a lazy source runs twice.
			if (!syncContainerOperations.Any())
				return;

			try
			{
				using (var dbContext = ndSyncStorageProvider.GetNdSyncStorage())
				{
					foreach (var syncContainerOperation in syncContainerOperations)
					{
						// Setting the state to Deleted attaches a detached entity and marks it for
						// removal in one step.
						dbContext.Entry(syncContainerOperation).State = EntityState.Deleted;
					}
					dbContext.SaveChanges();
				}
			}
			catch (Exception ex)
			{
				this.exceptionLogger.Log(ex);
			}
		}

		public bool CheckIfAnyContainerOperationExist(string userId)
		{
			try
			{
				using (var dbContext = ndSyncStorageProvider.GetNdSyncStorage())
				{
					return dbContext.SyncContainerOperations.Any(o => o.UserId == userId);
				}
			}
			catch (Exception ex)
			{
				// A failure reads as false, the same as the user having no operations.
				this.exceptionLogger.Log(ex);
				return false;
			}
		}

		public bool CheckIfAnyUnsyncContainerOperationExist(string userId)
		{
			try
			{
				using (var dbContext = ndSyncStorageProvider.GetNdSyncStorage())
				{
					// True when the user has an operation not flagged for adding to
					// synchronization.
					return dbContext.SyncContainerOperations.Any(o => o.UserId == userId && !o.AddToSynchronization);
				}
			}
			catch (Exception ex)
			{
				this.exceptionLogger.Log(ex);
				return false;
			}
		}
	}
}
