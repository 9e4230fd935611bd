using System;
using System.Collections.Generic;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Presentation.ViewModels;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation;
using ZentaNor.Client.Presentation.Views;
using ZentaNor.IoC.Interfaces;
using ZentaNor.IoC.SimpleInjector;
using SimpleInjector;

namespace ZentaNor.Client.Presentation
{
    /// <summary>
    /// Default ZentaNor modules for browser. 
    /// List of classes that can instantiate:
    /// - SearchItemViewModel
    /// - RepositoryBrowserViewModel
    /// Default list of classes that we allow instantiate.
    /// </summary>
    public class NdBrowserModule : PresentationModule
	{
        /// <summary>
        ///     Инициализирует экземпляр модуля
        /// </summary>
        /// <param name="registrationsFactory"> Фабрика регистраций </param>
        /// <param name="dialogFactory"> Контроллер диалогов </param>
        /// <param name="messageBoxHelperType"> Тип с помощью MessageBox </param>
	    public NdBrowserModule(ISimpleInjectorRegistrationFactory registrationsFactory, IDialogFactory dialogFactory, Type messageBoxHelperType) 
            : base (registrationsFactory, dialogFactory, messageBoxHelperType)
	    {}

        /// <inheritdoc />
	    public override ICollection<IRegistration> GetRegistrations()
	    {
	        // Start from the base module's registrations so the shared presentation types stay
	        // registered. The collection it returns must accept Add, because this override only
	        // appends to it.
	        var registrations = base.GetRegistrations();
            // Only these two view models are added on top of the base set. Any other browser type
            // must be added here before the container can build it.
            registrations.Add(this.RegistrationsFactory.TypeRegistration<SearchItemViewModel>(null));
            registrations.Add(this.RegistrationsFactory.TypeRegistration<RepositoryBrowserViewModel>(null));
            return registrations;
        }
	}
}
