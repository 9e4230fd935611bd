/*
 * Sets up the Word-specific dependency registrations on top of the shared document add-in
 * container setup. The builder hands its dependencies to the base builder and then adds a module
 * whose registrations bind Word adapters, a comparison view model, the add-in itself, a document
 * download worker and a culture manager.
 */
using ZentaNor.Client.AddIn;
using ZentaNor.Client.AddIn.IoC;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Interfaces.Infrastructure;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Presentation.ViewModels;
using ZentaNor.IoC.Interfaces;
using ZentaNor.IoC.SimpleInjector;
using SimpleInjector;
using System.Collections.Generic;

namespace ZentaNor.Client.WordAddIn
{
    public class WordAddInContainerBuilder : DocumentAddInContainerBuilderBase
    {
        public WordAddInContainerBuilder(IInjectionContainer injectionContainer, IRegistrationsComparer comparer,
            ISimpleInjectorRegistrationFactory simpleInjectorRegistrationsFactory, IOfficeApplication officeApplication,
            IWindowHandleProvider windowHandleProvider, IDialogFactory dialogFactory) :
            base(injectionContainer, comparer, simpleInjectorRegistrationsFactory, officeApplication, windowHandleProvider, dialogFactory)
        {
            // The module is added after the base constructor has run, so it joins any modules the
            // base added, and it shares the same registration factory.
            Modules.Add(new WordAddInModule(simpleInjectorRegistrationsFactory));
        }
    }

    public class WordAddInModule : BaseSimpleInjectorModule
    {
        public WordAddInModule(ISimpleInjectorRegistrationFactory registrationsFactory) : base(registrationsFactory)
        {
        }

        public override ICollection<IRegistration> GetRegistrations()
        {
            // A new list is built on each call; the first three entries set no lifestyle, while
            // the last three are singletons, so one instance is shared.
            return new List<IRegistration>
            {
                RegistrationsFactory.TypeRegistration<IFileOpenLocalDocumentAdapter, FileOpenLocalDocumentAdapter>(),
                RegistrationsFactory.TypeRegistration<IDocumentToCompareViewModel, DocumentToCompareViewModel>(),
                RegistrationsFactory.TypeRegistration<ISaveAsSettingsAdapter, SaveAsSettingsAdapter>(),
                RegistrationsFactory.TypeRegistration<WordAddIn>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<DownloadWorker<DownloadDocumentRequest, DownloadDocumentResult>>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IResourceCultureManager, WordResourceCultureManager>(Lifestyle.Singleton),
            };
        }
    }
}
