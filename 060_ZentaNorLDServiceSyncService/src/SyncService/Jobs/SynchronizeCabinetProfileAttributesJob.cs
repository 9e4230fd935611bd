/*
 * Synchronizes one cabinet's profile attribute definitions from the remote service into local
 * storage as a Hangfire job. Execute loads the cabinet and its repository in a short-lived storage
 * context and checks that it may be synced. It then fetches the cabinet info and custom attributes
 * through a client resolved from the injected factory. The cabinet is attached to a second
 * context, updated, and its attribute definitions are reconciled by UpdateCabinetProfileAttributes
 * before a single SaveChanges. Cancellation is checked between the remote calls and before each
 * attribute.
 */
using System;
using System.Linq;
using EnsureThat;
using Hangfire;
using NLog;
using ZentaNor.LDService.Common;
using ZentaNor.LDService.Common.Annotations;
using ZentaNor.LDService.Common.Logger;
using ZentaNor.LDService.Persistence.LdServiceStorageContext;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models.Enums;
using ZentaNor.LDService.SyncService.Dashboard;
using ZentaNor.LDService.SyncService.Infrastructure.Extensions;
using ZentaNor.LDService.SyncService.Infrastructure.Interfaces;
using ZentaNor.LDService.SyncService.JobFilters;
using ZentaNor.LDService.SyncService.Jobs.Helpers;
using ZentaNor.LDService.SyncService.Properties;
using ZentaNor.Rest.Client.DTO;
using ZentaNor.Rest.Client.Enums;
using NdAttributeType = ZentaNor.Rest.Contracts.Enums.V1.NdAttributeType;

namespace ZentaNor.LDService.SyncService.Jobs
{
	[DisableConcurrentResourceExecution("Profile:{0}", 1)]
	internal sealed class SynchronizeCabinetProfileAttributesJob
		: BaseServiceJob
	{
		/// <summary>
		/// Resolves the remote client per cabinet in Execute.
		/// </summary>
		private readonly IOperationalDradaZosFactory clientsFactory;

		public SynchronizeCabinetProfileAttributesJob([NotNull] IStorageContextFactory contextFactory,
													  [NotNull] IBackgroundJobClient backgroundJobClient,
													  [NotNull] IOperationalDradaZosFactory clientsFactory,
													  [NotNull] ILoggerProvider loggerProvider)
			: base(contextFactory, backgroundJobClient, loggerProvider)
		{
			EnsureArg.IsNotNull(clientsFactory);
			this.clientsFactory = clientsFactory;
		}

		[Queue("forcesync")]
		[DisplayNameResource(nameof(Resource.SynchronizeCabinetProfileAttributesJobDisplayName))]
		public void Execute([NotNullOrWhiteSpace] string cabinetId, IJobCancellationToken cancellationToken)
		{
			EnsureArg.IsNotNullOrWhiteSpace(cabinetId);
			// The formatted name is reused in both the start and the finish log messages.
			var displayName = string.Format(Resource.SynchronizeCabinetProfileAttributesJobDisplayName, cabinetId);
			Logger.Log(cabinetId, null, LogLevel.Debug, string.Format(Resource.JobStartedLogMessage, displayName));

			Cabinet cabinet;
			using (var ctx = StorageContextFactory.GetStorageContext())
			{
				// The lambda names the repository to load with the cabinet, because later steps
				// read and write cabinet.Repository after this context is disposed.
				cabinet = ctx.GetCabinet(cabinetId, c => c.Repository);
			}

			// A false result from the inherited check ends the job quietly, without the finished
			// log message.
			if (!CanPerformSyncActionsWith(cabinet, cabinetId))
				return;

			cancellationToken.ThrowIfCancellationRequested();

			var dradaZo = clientsFactory.GetOperationalDradaZoForCabinet(cabinet);
			cancellationToken.ThrowIfCancellationRequested();

			// ReSharper disable once PossibleInvalidOperationException
			var cabinetInfo = dradaZo
				.GetCabinetInfo(cabinetId, cancellationToken.ShutdownToken)
				.ToResultOrExceptionWithLog(Logger, cabinetId, message: Resource.UnableToGetCabinetInfo);

			// A mismatch between the stored and the remote repository id only logs a warning and
			// stops, so nothing is fetched further or written.
			if (cabinet.RepositoryId != cabinetInfo.RepositoryId)
			{
				Logger.Log(cabinetId, null, LogLevel.Warn, string.Format(Resource.CabinetIdRepositoryIdButRestReturnedRepositoryId, cabinetId, cabinet.RepositoryId, cabinetInfo.RepositoryId));
				return;
			}

			cancellationToken.ThrowIfCancellationRequested();

			// ReSharper disable once PossibleInvalidOperationException
			var cabinetAttributes = dradaZo
				.GetCabinetAttributes(cabinetId, cancellationToken.ShutdownToken)
				.ToResultOrExceptionWithLog(Logger, cabinetId, message: Resource.UnableToGetCabinetAttributes);
			
			using (var ctx = StorageContextFactory.GetStorageContext())
			{
				// The cabinet came from the first, already disposed context, so it is attached
				// here so that the edits below are tracked and written by SaveChanges.
				ctx.Cabinets.Attach(cabinet);

				cabinet.UpdateFromRest(cabinetInfo);
				cabinet.Repository.Name = cabinetInfo.RepositoryName;
				UpdateCabinetProfileAttributes(cabinet, cabinetAttributes, cancellationToken);

				// One save covers the cabinet fields, the repository name and every attribute
				// removal, addition and update together.
				ctx.SaveChanges();
			}

			Logger.Log(cabinetId, null, LogLevel.Debug, string.Format(Resource.JobFinishedLogMessage, displayName));
		}

		/// <summary>
		/// Reconciles in two passes. First it removes from the cabinet's collection any definition
		/// whose AttributeId is absent from the fetched list; ToList materializes the matches
		/// before removal so that the collection is not changed mid-enumeration. Then, for each
		/// fetched attribute, it finds or creates the definition in the repository, links it to the
		/// cabinet if it is not yet linked, and overwrites its fields. For example, stored ids
		/// {1,2} and fetched {2,3} leave 1 unlinked, update 2, and create and link 3.
		/// </summary>
		private static void UpdateCabinetProfileAttributes(Cabinet cabinet, NdCustomAttrInfo[] cabinetAttributes, IJobCancellationToken cancellationToken)
		{
			// Remove attribute definitions that no longer exist in the cabinet.
			cabinet.ProfileAttributeDefinitions
				.Where(dbattr => cabinetAttributes.All(attr => dbattr.AttributeId != attr.Id))
				.ToList()
				.ForEach(entry => cabinet.ProfileAttributeDefinitions.Remove(entry));

			var repository = cabinet.Repository;
			foreach (var cabinetAttribute in cabinetAttributes)
			{
				cancellationToken.ThrowIfCancellationRequested();

				// The lookup uses the repository rather than the cabinet, so a definition already
				// held by the repository is reused instead of duplicated.
				var profileAttribute = repository.ProfileAttributeDefinitions.FirstOrDefault(dbattr => dbattr.AttributeId == cabinetAttribute.Id);
				if (profileAttribute == null)
				{
					profileAttribute = new ProfileAttributeDefinition
					{
						AttributeId = cabinetAttribute.Id,
					};
					repository.ProfileAttributeDefinitions.Add(profileAttribute);
				}

				// Add custom attribute to cabinet profile attributes
				if (cabinet.ProfileAttributeDefinitions.All(dbattr => dbattr.AttributeId != cabinetAttribute.Id))
					cabinet.ProfileAttributeDefinitions.Add(profileAttribute);

				profileAttribute.Name = cabinetAttribute.Name;
				profileAttribute.Type = ConvertToProfileAttributeType(cabinetAttribute.AttributeType);
				profileAttribute.AllowPunctuation = cabinetAttribute.AllowPunctuation;
				profileAttribute.BaseSecurity = cabinetAttribute.BaseSecurity;
				profileAttribute.DefaultSource = cabinetAttribute.DefaultSource;
				profileAttribute.ForceUppercase = cabinetAttribute.ForceUppercase;
				profileAttribute.HideLookup = cabinetAttribute.HideLookup;
				// Zero is stored as null, so Linked 0 becomes null, while 5 stays 5.
				profileAttribute.Linked = cabinetAttribute.Linked == 0
					? (int?)null
					: cabinetAttribute.Linked;
				profileAttribute.MaxLength = cabinetAttribute.MaxLength;
				profileAttribute.PadToLength = cabinetAttribute.PadToLength;
				profileAttribute.PromptIfEmpty = cabinetAttribute.PromptIfEmpty;
				profileAttribute.UseLookup = cabinetAttribute.UseLookup;
				profileAttribute.AllowMultipleValues = cabinetAttribute.AllowMultipleValues;
				// This timestamp is set on every fetched attribute, even when no field changed.
				profileAttribute.UpdatedUtc = DateTime.UtcNow;
			}
		}

		/// <summary>
		/// Maps the remote type to the stored one, with Note mapping to Bool. Any other value
		/// throws NotSupportedException, which propagates out of Execute before SaveChanges, so
		/// nothing from this run is persisted.
		/// </summary>
		private static ProfileAttributeType ConvertToProfileAttributeType(NdAttributeType attributeType)
		{
			switch (attributeType)
			{
				case NdAttributeType.Text: return ProfileAttributeType.Text;
				case NdAttributeType.Numeric: return ProfileAttributeType.Numeric;
				case NdAttributeType.Date: return ProfileAttributeType.Date;
				case NdAttributeType.Note: return ProfileAttributeType.Bool;
			}

			throw new NotSupportedException();
		}
	}
}
