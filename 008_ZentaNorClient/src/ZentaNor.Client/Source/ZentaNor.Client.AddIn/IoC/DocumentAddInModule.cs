/*
 * Registers with SimpleInjector the services, settings, view models, after-save command models and
 * executor pieces that the document add-in needs. The module is built with objects that already
 * exist (the Office application, an injection container and a window handle provider), and
 * GetRegistrations turns them into instance registrations alongside the type registrations. The
 * after-save pieces meet here: the CommandMapping table is handed to a CommandExecutorHelper
 * singleton, the open generic BaseCommandExecutor<> is registered to itself, and the command model
 * types are transient. One object, Settings.Default, serves several settings interfaces.
 */
using System.Collections.Generic;
using ZentaNor.Client.AddIn.Dal;
using ZentaNor.Client.Common.AfterSaveCommands;
using ZentaNor.Client.Common.AfterSaveCommands.Executor;
using ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models.COM;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Common.Properties;
using ZentaNor.Client.COM.Infrastructure;
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Client.Presentation.ViewModels;
using ZentaNor.IoC.Interfaces;
using ZentaNor.IoC.SimpleInjector;
using SimpleInjector;

namespace ZentaNor.Client.AddIn.IoC
{
	/// <summary>
	/// Supplies its registration list through GetRegistrations; RegistrationsFactory is inherited
	/// from the base class, which receives the factory in the constructor.
	/// </summary>
	public class DocumentAddInModule : BaseSimpleInjectorModule
	{
		/// <summary>
		/// Registered under both IMultiDocumentApplication and IOfficeApplication, so either
		/// interface resolves to this same object, including for UpdateTitleCommandExecutor.
		/// </summary>
		private readonly IOfficeApplication officeApplication;
		/// <summary>
		/// Passed to the CommandExecutorHelper built in GetRegistrations; it is not itself
		/// registered here.
		/// </summary>
		private readonly IInjectionContainer container;
		/// <summary>
		/// Registered as an existing instance, so the container never builds its own.
		/// </summary>
		private readonly IWindowHandleProvider windowHandleProvider;

		/// <summary>
		/// Only stores the three existing objects; nothing is registered until GetRegistrations is
		/// called.
		/// </summary>
		public DocumentAddInModule( ISimpleInjectorRegistrationFactory registrationsFactory, IOfficeApplication officeApplication, IInjectionContainer container, IWindowHandleProvider windowHandleProvider ) : base( registrationsFactory )
		{
			this.officeApplication = officeApplication;
			this.container = container;
			this.windowHandleProvider = windowHandleProvider;
		}

		/// <summary>
		/// Builds a fresh list on every call, so calling it twice also creates a second
		/// CommandExecutorHelper. Entries with no lifestyle argument take whatever default the
		/// factory applies. InitializerRegistration entries run their delegate on each instance the
		/// container creates of that type. As a result, the singleton settings objects get a
		/// RegistryAdapter once, and the open and save dialog view models start with
		/// ShowBrowseLocal set to true.
		/// </summary>
		public override ICollection<IRegistration> GetRegistrations()
		{
			// Settings.Default is registered seven times under different settings interfaces, so
			// each of them resolves to the same settings object. The command model types are
			// transient, so each resolve gives a new model. The adapters, managers and helpers
			// marked Singleton are shared for the container's lifetime. The CommandExecutorHelper
			// is created right here with the module's container and the CommandMapping table, not
			// built by the container.
			return new List<IRegistration>()
			{
					RegistrationsFactory.InstanceRegistration( windowHandleProvider ),
					RegistrationsFactory.InstanceRegistration <IHostProcessSettings>( Settings.Default ),
					RegistrationsFactory.InstanceRegistration <ILoggingSettings>(Settings.Default),
					RegistrationsFactory.InstanceRegistration<IFileNameFormatingSettings>( Settings.Default ),
					RegistrationsFactory.InstanceRegistration <ZentaNor.DocumentUploader.Contracts.Interfaces.IDocumentUploaderConfiguration>(Settings.Default),
					RegistrationsFactory.InstanceRegistration<IAddInSettings>( Settings.Default ),
					RegistrationsFactory.InstanceRegistration<ILocalFoldersAccessSettings>( Settings.Default ),
					RegistrationsFactory.InstanceRegistration<Common.Contracts.Interfaces.Infrastructure.ILocalizationSettingsAdapter>( Settings.Default ),
					RegistrationsFactory.TypeRegistration<OpenDialogViewModel>(),
					RegistrationsFactory.InitializerRegistration<OpenDialogViewModel>( model => model.ShowBrowseLocal = true ),
					RegistrationsFactory.TypeRegistration<SaveDialogViewModel>(),
					RegistrationsFactory.InitializerRegistration<SaveDialogViewModel>( model => model.ShowBrowseLocal = true ),
					RegistrationsFactory.TypeRegistration<CheckoutAlertViewModel>(),
					RegistrationsFactory.TypeRegistration<CheckoutConflictActionViewModel>(),
					RegistrationsFactory.TypeRegistration<ReportProblemViewModel>(),
					RegistrationsFactory.InstanceRegistration<IMultiDocumentApplication>( officeApplication ),
					RegistrationsFactory.InstanceRegistration<IOfficeApplication>( officeApplication ),
					RegistrationsFactory.TypeRegistration<INdMetadataAggregator, NdMetadataAggregator>(),
					RegistrationsFactory.TypeRegistration<IRenviDexAddInUtilities4, RenviDexAddInUtilities6>(),
					RegistrationsFactory.TypeRegistration<IPredefinedSaveOptionsHelper, PredefinedSaveOptionsHelper>( global::SimpleInjector.Lifestyle.Singleton ),
					RegistrationsFactory.InstanceRegistration<CommandExecutorHelper>( new CommandExecutorHelper( container ) { CommandMapping = AfterSaveCommandsLogic.CommandMapping.Mapping }, global::SimpleInjector.Lifestyle.Singleton ),
					RegistrationsFactory.TypeRegistration( typeof( BaseCommandExecutor<> ), typeof( BaseCommandExecutor<> ) ),
					RegistrationsFactory.TypeRegistration<ApiCheckinDocumentCommand>( global::SimpleInjector.Lifestyle.Transient ),
					RegistrationsFactory.TypeRegistration<ApiPopulateSaveFailedResultCommand>( global::SimpleInjector.Lifestyle.Transient ),
					RegistrationsFactory.TypeRegistration<CloseDocumentCommand>( global::SimpleInjector.Lifestyle.Transient ),
					RegistrationsFactory.TypeRegistration<DeleteDocumentCommand>( global::SimpleInjector.Lifestyle.Transient ),
					RegistrationsFactory.TypeRegistration<DeleteVersionCommand>( global::SimpleInjector.Lifestyle.Transient ),
					RegistrationsFactory.TypeRegistration<PopulateSaveDialogResultCommand>( global::SimpleInjector.Lifestyle.Transient ),
					RegistrationsFactory.TypeRegistration<RunMacroCommand>( global::SimpleInjector.Lifestyle.Transient ),
					RegistrationsFactory.TypeRegistration<SaveAsDocumentCommand>( global::SimpleInjector.Lifestyle.Transient ),
					RegistrationsFactory.TypeRegistration<SavedEventCommand>( global::SimpleInjector.Lifestyle.Transient ),
					RegistrationsFactory.TypeRegistration<ShowMessageOnSaveFailCommand>( global::SimpleInjector.Lifestyle.Transient ),
					RegistrationsFactory.TypeRegistration<ShowUnofficialCreatedCommand>( global::SimpleInjector.Lifestyle.Transient ),
					RegistrationsFactory.TypeRegistration<UpdateStampCommand>( global::SimpleInjector.Lifestyle.Transient ),
					RegistrationsFactory.TypeRegistration<UpdateTitleCommand>( global::SimpleInjector.Lifestyle.Transient ),
					RegistrationsFactory.TypeRegistration<UploadDocumentCommand>( global::SimpleInjector.Lifestyle.Transient ),
					RegistrationsFactory.TypeRegistration<ComDocumentInfo>( global::SimpleInjector.Lifestyle.Transient ),
					RegistrationsFactory.TypeRegistration<IOfficeAppBackstageSettings, OfficeAppBackstageSettings>( global::SimpleInjector.Lifestyle.Singleton ),
					RegistrationsFactory.InitializerRegistration<OfficeAppBackstageSettings>( settings => settings.RegistryAdapter = new RegistryAdapter() ),
					RegistrationsFactory.TypeRegistration<IOfficeAppSettings, OfficeAppSettings>( global::SimpleInjector.Lifestyle.Singleton ),
					RegistrationsFactory.InitializerRegistration<OfficeAppSettings>( settings => settings.RegistryAdapter = new RegistryAdapter() ),
					RegistrationsFactory.TypeRegistration <ZentaNor.Client.AddIn.Interfaces.IObtainDocumentAdapter<DownloadDocumentRequest, DownloadDocumentResult>, ObtainDocumentAdapter >(Lifestyle.Singleton),
					RegistrationsFactory.TypeRegistration <IFileCacheManager, BusinessLogic.FileCacheManager >(Lifestyle.Singleton),
					RegistrationsFactory.TypeRegistration <IInternetConnectionAdapter, InternetConnectionAdapter >(Lifestyle.Singleton),
					RegistrationsFactory.TypeRegistration <ILoginProvider, AddInLoginProvider>(Lifestyle.Singleton),
					RegistrationsFactory.TypeRegistration <Common.Contracts.Interfaces.IDocumentSaveProcessesManager, DocumentSaveProcessesManager>(Lifestyle.Singleton),
					RegistrationsFactory.TypeRegistration <Common.Contracts.Interfaces.IUnsavedChangesEventsHelper, UnsavedChangesEventsHelper>(Lifestyle.Singleton),
					RegistrationsFactory.TypeRegistration <IRenviDexAddInUtilitiesImpl6, RenviDexAddInUtilitiesImpl6>(),
					RegistrationsFactory.TypeRegistration <IOfflineModeManager, BusinessLogic.OfflineModeManager>(Lifestyle.Singleton),
					RegistrationsFactory.TypeRegistration <ITaskFactoryHelper, TaskFactoryHelper>(Lifestyle.Singleton),
					RegistrationsFactory.TypeRegistration <FileNameFormatTemplateHelper>(Lifestyle.Singleton )
			};
		}

	}
}
