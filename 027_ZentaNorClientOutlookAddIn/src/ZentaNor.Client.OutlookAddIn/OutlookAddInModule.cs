/*
 * Supplies the Outlook add-in's container registrations: interface-to-implementation mappings,
 * concrete view models and the download worker, plus one separate exception logger registration.
 * Each entry is produced by the base module's factory; how and when the lists are applied is
 * decided by the base class and the builder that adds this module.
 */
using System.Collections.Generic;
using ZentaNor.Client.AddIn;
using ZentaNor.Client.AddIn.Interfaces;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Interfaces.Infrastructure;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.OutlookAddIn.Helpers;
using ZentaNor.Client.OutlookAddIn.Interfaces;
using ZentaNor.Client.OutlookAddIn.InspectorWrappers;
using ZentaNor.Client.Presentation.ViewModels;
using ZentaNor.EmailManagement.FilingIndicator;
using ZentaNor.EmailManagement.OutlookUtilities;
using ZentaNor.IoC.Interfaces;
using ZentaNor.IoC.SimpleInjector;
using IOutlookWrapper = ZentaNor.Client.OutlookAddIn.Interfaces.IOutlookWrapper;

namespace ZentaNor.Client.OutlookAddIn
{
    using SimpleInjector = global::SimpleInjector;

    public class OutlookAddInModule :
        BaseSimpleInjectorModule
    {
        /// <summary>
        /// The factory goes to the base class, and both methods below build their entries through
        /// its RegistrationsFactory.
        /// </summary>
        public OutlookAddInModule(ISimpleInjectorRegistrationFactory registrationsFactory)
            : base(registrationsFactory)
        {
        }

        /// <summary>
        /// Returns a new list on each call, so a caller can change it without affecting later
        /// calls.
        /// </summary>
        public override ICollection<IRegistration> GetRegistrations()
        {
            // Entries passed Lifestyle.Singleton resolve to one shared instance per container, so
            // each consumer of those interfaces gets the same object; entries without a lifestyle
            // argument take whatever default TypeRegistration applies. The single-type entries
            // register concrete classes, such as the two view models and the DownloadWorker, so
            // they can be resolved directly. ObtainDocumentToAttachAdapter is bound to the
            // IObtainDocumentAdapter closed over the same request and result types as that worker.
            // The IOutlookWrapper here is the add-in's own interface, chosen by the alias at the
            // top.
            return new List<IRegistration>
            {
                RegistrationsFactory.TypeRegistration<IOutlookSettingsAdapter, OutlookSettingsAdapter>(SimpleInjector.Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<SaveOutlookMessagesDialogViewModel>(),
                RegistrationsFactory.TypeRegistration<InsertAttachmentViewModel>(),
                RegistrationsFactory.TypeRegistration<DownloadWorker<DownloadDocumentToAttachRequest, DownloadDocumentToAttachResult>>(),
                RegistrationsFactory.TypeRegistration<IEmailAddressValidationHelper, EmailAddressValidationHelper>(SimpleInjector.Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IOutlookWrapper, OutlookWrapper>(),
                RegistrationsFactory.TypeRegistration<IOutlookRibbonControlsInvalidationHelper, OutlookRibbonControlsInvalidationHelper>(),
                RegistrationsFactory.TypeRegistration<IOutlookDocumentHelper, OutlookDocumentHelper>(SimpleInjector.Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IEmailHelper, EmailHelper>(SimpleInjector.Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IOutlookDataHelper, OutlookDataHelper>(SimpleInjector.Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IObtainDocumentAdapter<DownloadDocumentToAttachRequest, DownloadDocumentToAttachResult>, ObtainDocumentToAttachAdapter>(),
                RegistrationsFactory.TypeRegistration<IEmailLinksPlacer, EmailLinksPlacer>(),
                RegistrationsFactory.TypeRegistration<IEmailAttachmentsRegistrationHelper, EmailAttachmentsRegistrationHelper>(),
                RegistrationsFactory.TypeRegistration<IEmailPropertiesHelper, EmailPropertiesHelper>(SimpleInjector.Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IOutlookPanelsSettingsAdapter, OutlookPanelsSettingsAdapter>(SimpleInjector.Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IOutlookPanelsStateChecker, OutlookPanelsStateChecker>(),
                RegistrationsFactory.TypeRegistration<IAddinUtilities, AddinUtilities2>(),
                RegistrationsFactory.TypeRegistration<IFilingIndicatorManager, FilingIndicatorManager>(SimpleInjector.Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IResourceCultureManager, OutlookResourceCultureManager>(SimpleInjector.Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IDocumentLinkingHelper, DocumentLinkingHelper>(SimpleInjector.Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IFilingPropertiesSetter, FilingPropertiesSetter>(SimpleInjector.Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IOutlookUtilitiesFactory, OutlookUtilitiesFactory>(SimpleInjector.Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IDecryptedEmailsManager, DecryptedEmailsManager>(SimpleInjector.Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<ISendAndFileRegistrationHelper, SendAndFileRegistrationHelper>(SimpleInjector.Lifestyle.Singleton)
            };
        }

        /// <summary>
        /// Kept apart from GetRegistrations through the base override hook; it maps
        /// IExceptionLogger to OutlookExceptionLogger as a singleton, so when applied, consumers
        /// such as ObtainDocumentToAttachAdapter log through one shared instance.
        /// </summary>
        public override ICollection<IRegistration> GetOverrideRegistrations()
        {
            return new List<IRegistration>
            {
                RegistrationsFactory.TypeRegistration<IExceptionLogger, OutlookExceptionLogger>(SimpleInjector.Lifestyle.Singleton),
            };
        }
    }
}
