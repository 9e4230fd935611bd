/*
 * Copies one repository's groups and their members from a remote client into local storage, one
 * page of groups per run. A checkpoint holding the page's skip token and the count of groups
 * already stored from that page is read at the start. It is written again through the same storage
 * context after each group is saved, so a rerun of the same page skips the groups already stored.
 * At the end of the page the count is reset and the next skip token is stored. If a token remains,
 * the job enqueues itself for the following page. Members no longer listed remotely are marked
 * deleted instead of being removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EnsureThat;
using Hangfire;
using Newtonsoft.Json;
using ZentaNor.LDService.Common.Annotations;
using ZentaNor.LDService.Common.Logger;
using ZentaNor.LDService.Persistence.LdServiceStorageContext;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models;
using ZentaNor.LDService.SyncService.Infrastructure;
using ZentaNor.LDService.SyncService.Infrastructure.Extensions;
using ZentaNor.LDService.SyncService.Infrastructure.Interfaces;
using ZentaNor.LDService.SyncService.JobFilters;
using ZentaNor.LDService.SyncService.Properties;
using ZentaNor.Rest.Client.Common;
using ZentaNor.Rest.Client.DTO;
using Z.EntityFramework.Plus;
using RepositoryGroup = ZentaNor.LDService.Persistence.LdServiceStorageContext.Models.RepositoryGroup;

namespace ZentaNor.LDService.SyncService.Jobs
{
	[DisableConcurrentResourceExecution("RepoGroups:{0}", ResourceCountAllowed = 1)]
	internal sealed class SynchronizeRepositoryGroupsJob : BaseServiceJob
	{
		public SynchronizeRepositoryGroupsJob(
			[NotNull] IStorageContextFactory contextFactory,
			[NotNull] IBackgroundJobClient backgroundJobClient,
			[NotNull] IOperationalDradaZosFactory clientsFactory,
			[NotNull] ILoggerProvider loggerProvider)
			: base(contextFactory, backgroundJobClient, loggerProvider)
		{
			EnsureArg.IsNotNull(clientsFactory);
			this.clientsFactory = clientsFactory;
		}

		[Queue("synchronization")]
		[DisplayNameResource(nameof(Resource.SynchronizeRepositoryGroupsJobDisplayName))]
		public void Execute(
			[NotNullOrWhiteSpace] string repositoryId,
			IJobCancellationToken cancellationToken)
		{
			EnsureArg.IsNotNullOrWhiteSpace(repositoryId, nameof(repositoryId));
			var displayName = string.Format(Resource.SynchronizeRepositoryGroupsJobDisplayName, repositoryId);
			Logger.Debug(Resource.JobStartedLogMessage, displayName);

			// A null client ends the run quietly, with no data or checkpoint change.
			var operationalDradaZo = GetOperationalDradaZoForRepository(repositoryId, clientsFactory, cancellationToken);
			if(operationalDradaZo == null)
			{
				return;
			}

			// The checkpoint says which page to request and how many of its groups an earlier run
			// already committed.
			var repositoryGroupCache = GetRepositoryCache(repositoryId);

			cancellationToken.ThrowIfCancellationRequested();

			// errorIfNotFound makes a missing repository fail the job; the configured max item
			// count is passed only when it is set.
			var groupList = operationalDradaZo.GetRepositoryGroups(repositoryId, maxItemCount: OptionalNdRequestField<int>
					.Set(JobsPropertiesConfig.Instance.SynchronizeRepositoryGroupJobMaxItemCount.MapIfSet(), x => x),
				urlEncode: OptionalNdRequestField<bool>.Set(true), skipToken: repositoryGroupCache.SkipToken,
				errorIfNotFound: true, cancellationToken: cancellationToken.ShutdownToken)
				.ToResultOrExceptionWithLog(Logger);

			// Example: if an earlier run stored 3 groups of this page before failing, the rerun
			// requests the same skip token and starts at the fourth group.
			foreach(var ndUserGroup in groupList.Groups.Skip(repositoryGroupCache.ProcessedGroups))
			{
				cancellationToken.ThrowIfCancellationRequested();

				var groupMembers = operationalDradaZo
					.GetGroupMembers(ndUserGroup.Id, cancellationToken: cancellationToken.ShutdownToken)
					.ToResultOrExceptionWithLog(Logger, message: Resource.UnableToGetGroupMembers);


				// Each group gets its own context and save, so a failure later in the page keeps
				// the groups already committed.
				using(var dbContext = StorageContextFactory.GetStorageContext())
				{
					// NOTE: Include 'Groups' with filter because users can be removed from ZentaNor repository but still
					// exists in internal ZentaNor address book and thus !!!can be alive in our system!!!.
					// Due to that we should not remove users from our 'repository users' but mark it as removed later.
					var dbRepository = dbContext.Repositories
						.IncludeFilter(r => r.Groups.Where(g => g.Id == ndUserGroup.Id))
						.First(r => r.Id == repositoryId);

					var dbRepositoryGroup = StoreGroupInfo(dbRepository, ndUserGroup);
					StoreGroupMembers(dbContext, dbRepositoryGroup, groupMembers);

					dbContext.SaveChanges();

					// The counter moves only after SaveChanges succeeds, so a failed save makes
					// the rerun redo this group.
					repositoryGroupCache.ProcessedGroups++;

					SetRepositoryCache(repositoryId, repositoryGroupCache, dbContext);
				}
			}

			// The next page starts from its first group, so the counter must be cleared along with
			// the token change.
			repositoryGroupCache.ProcessedGroups = 0;
			repositoryGroupCache.SkipToken = groupList.GetNext();

			using(var dbContext = StorageContextFactory.GetStorageContext())
			{
				SetRepositoryCache(repositoryId, repositoryGroupCache, dbContext);
			}

			// An empty or null token means the last page is done, and the chain of jobs stops
			// here.
			if(!string.IsNullOrEmpty(repositoryGroupCache.SkipToken))
			{
				// Hangfire passes its own token to the enqueued run, so JobCancellationToken.Null
				// is only a placeholder argument.
				EnqueueJob<SynchronizeRepositoryGroupsJob>(job => job.Execute(repositoryId, JobCancellationToken.Null));
			}

			Logger.Debug(Resource.JobFinishedLogMessage, displayName);
		}

		private RepositoryGroupCache GetRepositoryCache(string repositoryId)
		{
			var key = GetRepositoryKey(repositoryId);

			using(var dbContext = StorageContextFactory.GetStorageContext())
			{
				return ServiceStatisticsCache.GetValue<RepositoryGroupCache>(key, dbContext);
			}
		}

		private static void SetRepositoryCache(string repositoryId, RepositoryGroupCache repositoryGroupCache, LdServiceStorageDbContext dbContext)
		{
			ServiceStatisticsCache.AddOrUpdateValue(
				GetRepositoryKey(repositoryId),
				JsonConvert.SerializeObject(repositoryGroupCache),
				dbContext);
		}

		/// <summary>
		/// For repository "r1" the key is "RepositoryGroup:r1", so each repository keeps its own
		/// checkpoint.
		/// </summary>
		private static string GetRepositoryKey(string repositoryId) => $"{nameof(RepositoryGroup)}:{repositoryId}";

		/// <summary>
		/// Works on the repository's Groups as loaded by the caller's filter, which holds at most
		/// the group with this id, so a missing match means the group is new here.
		/// </summary>
		private static RepositoryGroup StoreGroupInfo(Repository repository, NdUserGroup repositoryGroup)
		{
			var target = repository.Groups.FirstOrDefault(g => g.Id == repositoryGroup.Id);
			if(target == null)
			{
				target = new RepositoryGroup {
					Id = repositoryGroup.Id,
					Members = new List<RepositoryGroupMember>()
				};
				repository.Groups.Add(target);
			}

			target.Name = repositoryGroup.Name;
			target.External = repositoryGroup.External;
			target.Hidden = repositoryGroup.Hidden;
			target.HideMembership = repositoryGroup.HideMembership;

			target.UpdatedUtc = DateTime.UtcNow;

			return target;
		}

		private static void StoreGroupMembers(LdServiceStorageDbContext dbContext, RepositoryGroup group, NdUserInfo[] groupMembers)
		{
			// With null treated as empty, every stored member of the group is marked deleted.
			groupMembers = groupMembers ?? new NdUserInfo[0];

			// mark removed members as deleted
			group.Members
				 .Where(
					 dbMember => groupMembers
						 .All(member => dbMember.UserId != member.Id))
				 .ToList()
				 .ForEach(dbContext.SetDeletedState);

			// add NEW members
			var newMembers = new List<RepositoryGroupMember>();
			// Example: stored members {a, b} and remote members {b, c}: a was just marked deleted,
			// b gets a new timestamp, and c becomes a new member.
			foreach(var member in groupMembers)
			{
				var targetMember = group.Members.FirstOrDefault(m => m.UserId == member.Id);
				if(targetMember == null)
				{
					// An existing user is reused as is, and its display name is not refreshed;
					// only a user unknown to storage is created from the remote data.
					var user = dbContext.Users.FirstOrDefault(u => u.Id == member.Id);
					if(user == null)
					{
						user = new User {
							Id = member.Id,
							DisplayName = member.DisplayName
						};
						dbContext.Users.Add(user);
					}
					targetMember = new RepositoryGroupMember {
						User = user
					};
					newMembers.Add(targetMember);
				}

				targetMember.UserId = member.Id;
				targetMember.UpdatedUtc = DateTime.UtcNow;
			}

			// add NEW members
			newMembers.ForEach(group.Members.Add);
		}

		/// <summary>
		/// Serialized as JSON into the statistics cache under the repository key.
		/// </summary>
		internal struct RepositoryGroupCache
		{
			public string SkipToken { get; set; }

			public int ProcessedGroups { get; set; }
		}

		private readonly IOperationalDradaZosFactory clientsFactory;
	}
}
