/*
 * Declares the business-logic services for a SimpleInjector container by building a list of
 * registrations that the base module type consumes. Most entries map an interface, often a closed
 * generic converter interface such as IResponseConverter with a REST model in and a client model
 * out, to a concrete type with a singleton lifestyle. Two objects supplied by the caller, the host
 * settings and the host collection, are registered as ready-made instances instead.
 */
using System.Collections.Generic;
using ZentaNor.Client.BusinessLogic.Converters;
using ZentaNor.Client.BusinessLogic.ProfileAttributes;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces.Converters;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.IoC.Interfaces;
using ZentaNor.IoC.SimpleInjector;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Contracts.Models.V2;
using PermissionConverter = ZentaNor.Client.BusinessLogic.Converters.PermissionConverter;
using SimpleInjector;

namespace ZentaNor.Client.BusinessLogic
{
    public class DradaZoModule : BaseSimpleInjectorModule
    {
        /// <summary>
        /// Settings object received from the caller; it is registered as an instance, so consumers
        /// resolve this exact object rather than one the container builds.
        /// </summary>
        private readonly IHostSettings hostSettings;
        /// <summary>
        /// Host collection received from the caller; like the settings, it is registered as an
        /// instance with a singleton lifestyle, so every consumer resolving it gets this same
        /// object.
        /// </summary>
        private readonly HostInfoCollection hosts;

        /// <summary>
        /// Only stores its arguments; the registrations are not created until GetRegistrations
        /// runs, and the factory is passed to the base type, which exposes it as
        /// RegistrationsFactory.
        /// </summary>
        public DradaZoModule(ISimpleInjectorRegistrationFactory registrationsFactory, IHostSettings hostSettings, HostInfoCollection hosts) : base(registrationsFactory)
        {
            this.hostSettings = hostSettings;
            this.hosts = hosts;
        }

        /// <summary>
        /// Builds and returns a fresh list on each call, so the caller may add to or change the
        /// result without affecting later calls.
        /// </summary>
        public override ICollection<IRegistration> GetRegistrations()
        {
            // Some concrete types back several services: ZentaNorAdapter serves IZentaNorAdapter
            // and ICacheControl, and StorageItemConverter and DLPConverter each appear twice.
            // ItemPermissionsInfo has two converters, which do not clash because their output
            // types differ and so each closes the generic interface differently.
            // SearchResultProvider and DocumentEchoInfo are registered as concrete types, and
            // DocumentEchoInfo is transient, so each resolve creates a new instance. The
            // Permission target is fully qualified so the V2 model is used while the V1 namespace
            // is also imported.
            return new List<IRegistration>
            {
                RegistrationsFactory.TypeRegistration<IZentaNorAdapter, ZentaNorAdapter>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<ICacheControl, ZentaNorAdapter>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IOAuthUtilities, OAuthUtilities>(Lifestyle.Singleton),
                RegistrationsFactory.InstanceRegistration(hosts, Lifestyle.Singleton),
                RegistrationsFactory.InstanceRegistration(hostSettings),
                RegistrationsFactory.TypeRegistration<IHostSettingsProvider, HostSettingsProvider>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IOfflineModeManager, OfflineModeManager>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IPlatformConnectionStateProvider, PlatformConnectionStateProvider>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IListViewResponseConverter<IEnumerable<StorageItemInfo>>, StorageItemConverter>(Lifestyle.Singleton), 
                RegistrationsFactory.TypeRegistration<IResponseConverter<StorageItemInfo, DocumentModel>, StorageItemConverter>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IResponseConverter<NdDocumentInformation, DocumentModel>, NdDocumentInformationConverter>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IResponseConverter<NdDocumentStat, DocumentModel>, NdDocumentStatConverter>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IResponseConverter<DocumentInfo, DocumentModel>, DocumentInfoConverter>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IResponseConverter<NdDocumentPermission, ZentaNor.Rest.Contracts.Models.V2.Permission>, PermissionConverter>(Lifestyle.Singleton), 
                RegistrationsFactory.TypeRegistration<IResponseConverter<List<DlpRules>, DocumentModel>, DLPConverter>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IDlpConverter, DLPConverter>(Lifestyle.Singleton),

                RegistrationsFactory.TypeRegistration<ILookupItemConverter, LookupItemConverter>(Lifestyle.Singleton),

                RegistrationsFactory.TypeRegistration<IResponseConverter<NdVersionList, DocumentModel>, VersionsConverter>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IResponseConverter<List<DocumentContainer>, DocumentModel>, DocumentContainersConverter>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IResponseConverter<ItemPermissionsInfo, DocumentModel>, ItemPermissionsInfoConverter>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IResponseConverter<LocationsTree, DocumentModel>, LocationsTreeConverter>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<SearchResultProvider>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<DocumentEchoInfo>(Lifestyle.Transient),

                RegistrationsFactory.TypeRegistration<IPredictedDocumentCaching, PredictedDocumentsCaching>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IPredictedDocumentsHelper, PredictedDocumentsHelper>(Lifestyle.Singleton),
                
                RegistrationsFactory.TypeRegistration<IResponseConverter<List<RecentLocationStorageInfo>, ListViewResponse>, RecentLocationsConverter>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IResponseConverter<ItemPermissionsInfo, AclInheritanceResponse>, DefaultContainerAclConverter>(Lifestyle.Singleton),
            };
        }
    }
}
