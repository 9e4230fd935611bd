/*
 * Lists the dependency-injection registrations the presentation layer adds to a
 * SimpleInjector-based container. The module is handed two things it does not build itself: an
 * existing dialog factory, registered as an instance, and the concrete type to bind to
 * IMessageBoxHelper, chosen by whoever constructs the module. GetRegistrations creates each entry
 * through the registration factory given to the base class. Entries with Lifestyle.Singleton share
 * one instance per container and Transient ones get a new instance per resolve. Entries with no
 * lifestyle argument take whatever default that factory applies.
 */
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Presentation.Controls;
using ZentaNor.Client.Presentation.Helpers;
using ZentaNor.Client.Presentation.Infrastructure;
using ZentaNor.Client.Presentation.Interfaces;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.ViewModels;
using ZentaNor.Client.Presentation.ViewModels.ChipsComboBoxFilter;
using ZentaNor.Client.Presentation.ViewModels.DocumentDetailsPanel;
using ZentaNor.Client.Presentation.ViewModels.ImageConversion;
using ZentaNor.Client.Presentation.ViewModels.ItemContent;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation;
using ZentaNor.Client.Presentation.ViewModels.OpenedDocuments;
using ZentaNor.IoC.SimpleInjector;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using FileNameValidator = ZentaNor.Client.Common.Helpers.FileNameValidator;

namespace ZentaNor.Client.Presentation
{
    /// <summary>
    /// The registration factory passed to the base constructor comes back later through the
    /// RegistrationsFactory property used in GetRegistrations.
    /// </summary>
    public class PresentationModule : BaseSimpleInjectorModule
    {
        /// <summary>
        /// This object is created outside the container and registered as is, so consumers receive
        /// this exact object rather than one the container builds.
        /// </summary>
        private readonly IDialogFactory dialogFactory;
        /// <summary>
        /// This type is bound to IMessageBoxHelper as a singleton, so it must implement that
        /// interface and be constructible by the container. A host might pass, for example,
        /// typeof(MessageBoxHelper) or a subclass that overrides CreateMessageBoxWindow.
        /// </summary>
        private readonly Type messageBoxHelperType;

        /// <summary>
        /// The constructor only stores its arguments; nothing is registered until GetRegistrations
        /// runs.
        /// </summary>
        public PresentationModule(ISimpleInjectorRegistrationFactory registrationsFactory, IDialogFactory dialogFactory, Type messageBoxHelperType)
            : base(registrationsFactory)
        {
            this.dialogFactory = dialogFactory;
            this.messageBoxHelperType = messageBoxHelperType;
        }

        /// <summary>
        /// A new list is built on every call, so two calls yield two separate sets of registration
        /// objects.
        /// </summary>
        public override System.Collections.Generic.ICollection<ZentaNor.IoC.Interfaces.IRegistration> GetRegistrations()
        {
            // IScheduler is bound to the existing Scheduler.Default instance. RequestLoginProvider
            // is registered both under its own type and under IRequestLoginProvider.
            // OpenDocumentsWarningDialogViewModel is the only entry given an explicit Transient
            // lifestyle. MessageProvider is a singleton, so every consumer of IMessageProvider
            // shares one instance.
            return new List<IoC.Interfaces.IRegistration>
            {
                //application level
                RegistrationsFactory.TypeRegistration<IMessageProvider, MessageProvider>(global::SimpleInjector.Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration(typeof(IMessageBoxHelper), messageBoxHelperType, global::SimpleInjector.Lifestyle.Singleton),
                
                RegistrationsFactory.TypeRegistration<RequestLoginProvider>(global::SimpleInjector.Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IRequestLoginProvider, RequestLoginProvider>(global::SimpleInjector.Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IDateTimeHelper, DateTimeHelper>(global::SimpleInjector.Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<INotifyIconAdapter, NotifyIconAdapter>(global::SimpleInjector.Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<ProfileAttributeViewModel>(),

                RegistrationsFactory.InstanceRegistration<IScheduler>(Scheduler.Default),
                
                RegistrationsFactory.TypeRegistration<IKeyboardHelper, KeyboardHelper>(global::SimpleInjector.Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IDocumentStateImageProvider, DocumentStateImageProvider>(global::SimpleInjector.Lifestyle.Singleton),
                RegistrationsFactory.InstanceRegistration(dialogFactory),
                RegistrationsFactory.TypeRegistration<ICommandManagerHelper, CommandManagerHelper>(global::SimpleInjector.Lifestyle.Singleton),

                RegistrationsFactory.TypeRegistration<MultipleSelectedDocumentsVersionsViewModel>(),
                RegistrationsFactory.TypeRegistration<IViewItemVisibilityHelper, ViewItemVisibilityHelper>(),
                RegistrationsFactory.TypeRegistration<IEmailAttachmentHelper, EmailAttachmentHelper>(global::SimpleInjector.Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<ISearchNodeHelper,  SearchNodeHelper>(), 
                RegistrationsFactory.TypeRegistration<INdProfileAttributesGroupAdapter, NdProfileAttributesGroupAdapter>(
                    global::SimpleInjector.Lifestyle.Singleton),

                RegistrationsFactory.TypeRegistration<RxExceptionHandler>(global::SimpleInjector.Lifestyle.Singleton),

                RegistrationsFactory.TypeRegistration<OpenDocumentsWarningDialogViewModel>(global::SimpleInjector.Lifestyle.Transient),
                RegistrationsFactory.TypeRegistration<RecentDocumentsItemViewModel>(),
                RegistrationsFactory.TypeRegistration<AdvancedSearchParametersViewModel>(),
                RegistrationsFactory.TypeRegistration<DateRangeViewModel>(),
                RegistrationsFactory.TypeRegistration<ExtensionsFilterViewModel>(),
                RegistrationsFactory.TypeRegistration<AddFolderDialogViewModel>(),
                RegistrationsFactory.TypeRegistration<IPanelSectionProvider, PanelSectionProvider>(global::SimpleInjector.Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IModifyAccessHelper, ModifyAccessHelper>(global::SimpleInjector.Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IPromptIfEmptyHelper, PromptIfEmptyHelper>(global::SimpleInjector.Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<ViewModelFactory>(global::SimpleInjector.Lifestyle.Singleton),

                RegistrationsFactory.TypeRegistration<IDocumentActualityOfContentConfirmationHelper, DocumentActualityOfContentConfirmationHelper>(global::SimpleInjector.Lifestyle.Singleton),

                RegistrationsFactory.TypeRegistration<IDefaultColorsProvider, DefaultColorsProvider>(global::SimpleInjector.Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IWebBrowserHelper, WebBrowserHelper>(global::SimpleInjector.Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IFileNameValidator, FileNameValidator>(global::SimpleInjector.Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<INetDocumentLookupViewModel, NetDocumentLookupViewModel>(),

                RegistrationsFactory.TypeRegistration<IRepositoryOptionsHelper, RepositoryOptionsHelper>(global::SimpleInjector.Lifestyle.Singleton)
            };
        }
    }
}
