/*
 * Builds the client data-access layer's SimpleInjector registrations: settings instances, LiteDB
 * repositories, singleton adapters, connection plumbing, a migrator and the combined connection
 * settings. The constructor only stores the settings objects and a cache lifetime.
 * GetRegistrations turns them into a list of IRegistration objects made by the inherited
 * RegistrationsFactory and returns it. The refresh-token cryptographer and the ConnectionSettings
 * instance are created eagerly inside that call, not lazily by the container. Entropy for the
 * cryptographer comes from the entry assembly's version and the current Windows user's SID, so
 * stored refresh tokens are bound to both.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Security.Principal;
using LiteDB;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Dal.ConnectionManagement;
using ZentaNor.Client.Dal.ConnectionManagement.Interfaces;
using ZentaNor.Client.Dal.Entities;
using ZentaNor.Client.Dal.Helpers;
using ZentaNor.Client.Dal.Migrations;
using ZentaNor.Client.Dal.Repositories;
using ZentaNor.Client.Dal.Repositories.Interfaces;
using ZentaNor.Client.Dal.Security;
using ZentaNor.DocumentImport.DAL.Models;
using ZentaNor.IoC;
using ZentaNor.IoC.Interfaces;
using ZentaNor.IoC.SimpleInjector;
using SimpleInjector;

namespace ZentaNor.Client.Dal
{
	/// <summary>
	/// Holds no container itself; it only describes registrations. The captured settings are read
	/// when GetRegistrations runs or, for the connector predicates, when the container evaluates
	/// them.
	/// </summary>
	public class DalModule : BaseSimpleInjectorModule
	{
		private readonly IEchoingSettings               echoingSettings;
		private readonly IDataBasePasswordSettings      dataBasePasswordSettings;
		private readonly IDataBaseConnectionSettings    dataBaseConnectionSettings;
		/// <summary>
		/// Copied into both UserAdapter and UserSettingsAdapter through initializers below; no unit
		/// or range is checked here.
		/// </summary>
		private readonly int                            userCacheLifeTime;

		/// <summary>
		/// Only assigns fields and does no validation, so a null argument surfaces later: at the
		/// echoing instance registration, inside ConnectionSettings, or when a connector predicate
		/// dereferences dataBaseConnectionSettings.
		/// </summary>
		public DalModule(
			ISimpleInjectorRegistrationFactory registrationsFactory,
			IEchoingSettings                   echoingSettings,
			IDataBasePasswordSettings          dataBasePasswordSettings,
			IDataBaseConnectionSettings        dataBaseConnectionSettings,
			int                                userCacheLifeTime
		) : base(registrationsFactory)
		{
			this.echoingSettings            = echoingSettings;
			this.dataBasePasswordSettings   = dataBasePasswordSettings;
			this.dataBaseConnectionSettings = dataBaseConnectionSettings;
			this.userCacheLifeTime          = userCacheLifeTime;
		}

		/// <summary>
		/// Returns a new cryptographer on every call. Its entropy is the entry assembly version
		/// string plus the current user's SID. A different build or a different Windows account
		/// therefore yields different entropy.
		/// </summary>
		private RefreshTokenCryptographer CreateRefreshTokenCryptographer()
		{
			var cryptographer = new RefreshTokenCryptographer();

			// The null-conditional chain passes null rather than throwing when there is no entry
			// assembly (for example under an unmanaged host) or when the identity has no user SID.
			cryptographer.InitializeEntropyData(
				Assembly.GetEntryAssembly()?.GetName()?.Version?.ToString(),
				WindowsIdentity.GetCurrent().User?.Value
			);

			return cryptographer;
		}

		/// <summary>
		/// Each call creates a fresh list, a fresh cryptographer and a fresh ConnectionSettings.
		/// Calling it twice produces distinct instances rather than sharing them.
		/// </summary>
		public override ICollection<IRegistration> GetRegistrations()
		{
			// The cryptographer is built here, once per GetRegistrations call, and given to the
			// factory as the ICryptographer for AuthenticationStorageAdapter with singleton
			// lifestyle.
			var registrations = new List<IRegistration>
			{
				RegistrationsFactory.TypeRegistration<NavigationSettingsAdapter>(Lifestyle.Singleton),

				RegistrationsFactory.InstanceRegistration(echoingSettings),

				RegistrationsFactory.ConditionalRegistration<AuthenticationStorageAdapter, ICryptographer>(
					CreateRefreshTokenCryptographer(),
					Lifestyle.Singleton
				),
			};

			registrations.Add(
				RegistrationsFactory.InitializerRegistration<AuthenticationStorageAdapter>(
					instance => instance.RefreshTokenCryptographer.InitEntropyKey(
						$"{Assembly.GetEntryAssembly()?.GetName()?.Version}_{WindowsIdentity.GetCurrent().User?.Value}"
					)
				)
			);

			// No lifestyle is passed, so the factory's default applies.
			registrations.Add(RegistrationsFactory.TypeRegistration<IDbInitializer, DbInitializer>());
			// Transient: every resolution gets its own unit of work, so two consumers never share
			// one through this registration.
			registrations.Add(RegistrationsFactory.TypeRegistration<IUnitOfWork, UnitOfWork>(Lifestyle.Transient));

			// REPOSITORIES
			registrations.Add(RegistrationsFactory.TypeRegistration<IDataBaseRepository<AdvancedSearchEntity>, AdvancedSearchRepository>());
			// Each entity type maps to exactly one repository class. A new entity needs its own
			// line here before IDataBaseRepository of that type can be resolved. These use the
			// factory's default lifestyle.
			registrations.Add(RegistrationsFactory.TypeRegistration<IDataBaseRepository<AnalyticsInfoEntity>, AnalyticsInfoRepository>());
			registrations.Add(RegistrationsFactory.TypeRegistration<IDataBaseRepository<AuthenticationDataEntity>, AuthenticationDataRepository>());
			registrations.Add(RegistrationsFactory.TypeRegistration<IDataBaseRepository<CabinetTreeStateEntity>, CabinetsTreeStateRepository>());
			registrations.Add(RegistrationsFactory.TypeRegistration<IDataBaseRepository<CheckedOutDocInfoEntity>, CheckedOutDocInfoRepository>());
			registrations.Add(RegistrationsFactory.TypeRegistration<IDataBaseRepository<CommonRecentLocationEntity>, CommonRecentLocationsRepository>());
			registrations.Add(RegistrationsFactory.TypeRegistration<IDataBaseRepository<CustomProfileColumnEntity>, CustomProfileColumnRepository>());
			registrations.Add(RegistrationsFactory.TypeRegistration<IDataBaseRepository<DeletedDocumentEntity>, DeletedDocumentsRepository>());
			registrations.Add(RegistrationsFactory.TypeRegistration<IDataBaseRepository<DialogViewOptionsEntity>, DialogsViewOptionsRepository>());
			registrations.Add(RegistrationsFactory.TypeRegistration<IDataBaseRepository<DocumentAttachmentEchoInfoEntity>, DocumentAttachmentEchoInfoRepository>());
			registrations.Add(RegistrationsFactory.TypeRegistration<IDataBaseRepository<DocumentEchoInfoEntity>, DocumentEchoInfoRepository>());
			registrations.Add(RegistrationsFactory.TypeRegistration<IDataBaseRepository<DocumentStatusEntity>, DocumentStatusesRepository>());
			registrations.Add(RegistrationsFactory.TypeRegistration<IDataBaseRepository<DocumentVersionStatusEntity>, DocumentVersionStatusesRepository>());
			registrations.Add(RegistrationsFactory.TypeRegistration<IDataBaseRepository<ExtensibilityInfoEntity>, ExtensibilityInfoRepository>());
			registrations.Add(RegistrationsFactory.TypeRegistration<IDataBaseRepository<ExtensibilitySaveAsOperationResultEntity>, ExtensibilitySaveAsOperationResulRepository>());
			registrations.Add(RegistrationsFactory.TypeRegistration<IDataBaseRepository<FailedSplunkLogEntity>, FailedSplunkLogRepository>());
			registrations.Add(RegistrationsFactory.TypeRegistration<IDataBaseRepository<ImportedWebSitesInfoEntity>, ImportedWebSitesInfoRepository>());
			registrations.Add(RegistrationsFactory.TypeRegistration<IDataBaseRepository<LocalCachedDocumentEntity>, LocalCachedDocumentsRepository>());
			registrations.Add(RegistrationsFactory.TypeRegistration<IDataBaseRepository<NdDocumentEchoInfoEntity>, NdDocumentEchoInfoRepository>());
			registrations.Add(RegistrationsFactory.TypeRegistration<IDataBaseRepository<NdProfileAttributeEntity>, NdProfileAttributesRepository>());
			registrations.Add(RegistrationsFactory.TypeRegistration<IDataBaseRepository<OutlookItemLocationMetadataEntity>, OutlookItemLocationsMetadataRepository>());
			registrations.Add(RegistrationsFactory.TypeRegistration<IDataBaseRepository<PredictionLocalCachingSyncronizationEntity>, PredictionLocalCachingSynchronizationRepository>());
			registrations.Add(RegistrationsFactory.TypeRegistration<IDataBaseRepository<RecentLocationEntity>, RecentLocationRepository>());
			registrations.Add(RegistrationsFactory.TypeRegistration<IDataBaseRepository<RecentProfileAttributeEntity>, RecentProfileAttributeRepository>());
			registrations.Add(RegistrationsFactory.TypeRegistration<IDataBaseRepository<RecentProfileTemplateEntity>, RecentProfileTemplateRepository>());
			registrations.Add(RegistrationsFactory.TypeRegistration<IDataBaseRepository<SettingInfoEntity>, SettingsRepository>());
			registrations.Add(RegistrationsFactory.TypeRegistration<IDataBaseRepository<SplunkLogEntity>, SplunkLogRepository>());
			registrations.Add(RegistrationsFactory.TypeRegistration<IDataBaseRepository<SuggestedRecentLocationEntity>, SuggestiveRecentLocationsRepository>());
			registrations.Add(RegistrationsFactory.TypeRegistration<IDataBaseRepository<TaskQueueEntity>, TaskQueueRepository>());
			registrations.Add(RegistrationsFactory.TypeRegistration<IDataBaseRepository<UserInfoEntity>, UserInfoRepository>());
			registrations.Add(RegistrationsFactory.TypeRegistration<IDataBaseRepository<FolderViewDataEntity>, FolderViewDataRepository>());
			registrations.Add(RegistrationsFactory.TypeRegistration<IDataBaseRepository<MipPolicyInfoEntity>, MipPolicyInfoRepository>());

			// ADAPTERS
			registrations.Add(RegistrationsFactory.TypeRegistration<IStampingSettingsAdapter, StampingSettingsAdapter>(Lifestyle.Singleton));
			// Singleton adapters are created once and shared by every consumer for the container's
			// lifetime, so any state they hold is shared too.
			registrations.Add(RegistrationsFactory.TypeRegistration<IEchoingDataAdapter, EchoingDataAdapter>(Lifestyle.Singleton));
			registrations.Add(RegistrationsFactory.TypeRegistration<ICheckoutListAdapter, CheckoutListAdapter>(Lifestyle.Singleton));
			registrations.Add(RegistrationsFactory.TypeRegistration<IDocumentStatusesAdapter, DocumentStatusesAdapter>(Lifestyle.Singleton));
			registrations.Add(RegistrationsFactory.TypeRegistration<IUserAdapter, UserAdapter>(Lifestyle.Singleton));
			// Targets the concrete UserAdapter, so it applies to the instance built for the
			// IUserAdapter singleton. CacheLifeTime is set after construction, not through the
			// constructor.
			registrations.Add(
				RegistrationsFactory.InitializerRegistration<UserAdapter>(
					userAdapter =>
					{
						// The same value also feeds UserSettingsAdapter below. Changing the
						// constructor argument changes both caches.
						userAdapter.CacheLifeTime = userCacheLifeTime;
					}
				)
			);

			registrations.Add(RegistrationsFactory.TypeRegistration<IOutlookItemLocationsMetadataAdapter, OutlookItemLocationsMetadataAdapter>(Lifestyle.Singleton));
			registrations.Add(RegistrationsFactory.TypeRegistration<IUserSettingsAdapter, UserSettingsAdapter>(Lifestyle.Singleton));
			// Mirrors the UserAdapter initializer for the settings adapter, so both adapters use
			// one lifetime.
			registrations.Add(
				RegistrationsFactory.InitializerRegistration<UserSettingsAdapter>(
					userSettingsAdapter =>
					{
						userSettingsAdapter.CacheLifeTime = userCacheLifeTime;
					}
				)
			);

			registrations.Add(RegistrationsFactory.TypeRegistration<IRecentLocationsAdapter, RecentLocationsAdapter>(Lifestyle.Singleton));
			registrations.Add(RegistrationsFactory.TypeRegistration<IAuthenticationStorageAdapter, AuthenticationStorageAdapter>(Lifestyle.Singleton));
			registrations.Add(RegistrationsFactory.TypeRegistration<IAnalyticsInfoAdapter, AnalyticsInfoAdapter>(Lifestyle.Singleton));
			registrations.Add(RegistrationsFactory.TypeRegistration<ISplunkDataAdapter, SplunkDataAdapter>(Lifestyle.Singleton));
			registrations.Add(RegistrationsFactory.TypeRegistration<IDeletedDocumentsAdapter, DeletedDocumentsAdapter>(Lifestyle.Singleton));
			registrations.Add(RegistrationsFactory.TypeRegistration<IExtensibilityDataAdapter, ExtensibilityDataAdapter>(Lifestyle.Singleton));
			registrations.Add(RegistrationsFactory.TypeRegistration<ICabinetTreeStateAdapter, CabinetTreeStateAdapter>(Lifestyle.Singleton));
			registrations.Add(RegistrationsFactory.TypeRegistration<ILocalCachedDocumentsAdapter, LocalCachedDocumentsAdapter>(Lifestyle.Singleton));
			registrations.Add(RegistrationsFactory.TypeRegistration<IPredictionLocalCachingSynchronizationAdapter, PredictionLocalCachingSynchronizationAdapter>(Lifestyle.Singleton));
			registrations.Add(RegistrationsFactory.TypeRegistration<IEchoingAttachmentsDataAdapter, EchoingAttachmentsDataAdapter>(Lifestyle.Singleton));
			registrations.Add(RegistrationsFactory.TypeRegistration<IImportedWebSitesAdapter, ImportedWebSitesAdapter>(Lifestyle.Singleton));
			registrations.Add(RegistrationsFactory.TypeRegistration<IFolderViewDataAdapter, FolderViewDataAdapter>(Lifestyle.Singleton));
			registrations.Add(RegistrationsFactory.TypeRegistration<IMipPoliciesDataAdapter, MipPoliciesDataAdapter>(Lifestyle.Singleton));

			// Connection-string building and connection creation are singletons, shared by
			// whichever connector the settings select below.
			registrations.Add(RegistrationsFactory.TypeRegistration<IConnectionStringBuilder, LiteDbConnectionStringBuilder>(Lifestyle.Singleton));
			registrations.Add(RegistrationsFactory.TypeRegistration<IDbConnectionCreator, DbConnectionCreator>(Lifestyle.Singleton));
			// Two conditional registrations supply the same service, and their predicates compare
			// one setting against different enum values. Shared selects SharedLiteDbConnector and
			// Direct selects DirectLiteDbConnector. Any other value matches neither.
			registrations.Add(
				RegistrationsFactory.ConditionalRegistration<IDataBaseConnector<ILiteDatabase>, SharedLiteDbConnector>(
					_ => dataBaseConnectionSettings.DataBaseConnectionType == DataBaseConnectionType.Shared,
					Lifestyle.Singleton
				)
			);

			// Uses the same setting as the shared case above. Because the two conditions exclude
			// each other, at most one connector applies to a consumer.
			registrations.Add(
				RegistrationsFactory.ConditionalRegistration<IDataBaseConnector<ILiteDatabase>, DirectLiteDbConnector>(
					_ => dataBaseConnectionSettings.DataBaseConnectionType == DataBaseConnectionType.Direct,
					Lifestyle.Singleton
				)
			);

			// The migrator is typed on IUnitOfWork, so each migration run works through a unit of
			// work, which is transient.
			registrations.Add(RegistrationsFactory.TypeRegistration<IDataBaseMigrator<IUnitOfWork>, DataBaseMigrator>());
			registrations.Add(RegistrationsFactory.TypeRegistration(typeof(IDataBaseMigration<LiteDatabase>), typeof(IDataBaseMigration<LiteDatabase>)));

			// Combines password, connection and echoing settings into one object. It is built now
			// from the stored references and registered as a singleton instance, so the container
			// never constructs it.
			var connectionSettings = new ConnectionSettings(dataBasePasswordSettings, dataBaseConnectionSettings, echoingSettings);
			registrations.Add(RegistrationsFactory.InstanceRegistration<IConnectionSettings>(connectionSettings, Lifestyle.Singleton));

			// Order follows the Add calls: the three initial entries first, then the later
			// additions as written.
			return registrations;
		}
	}
}
