/*
 * Registers each settings interface the client uses as a fixed instance, so every consumer of an
 * interface receives that same object. Most interfaces are backed by the Settings.Default object.
 * Three are backed by the separate ClientSettings.Default, and IOpenedDocumentsSettings gets its
 * own new OpenedDocumentsSettings object. Because many interfaces share one backing object, a
 * value changed through one of them is visible through every other interface on the same object.
 */
using System.Collections.Generic;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Common.Properties;
using ZentaNor.Client.Extensibility;
using ZentaNor.IoC.Interfaces;
using ZentaNor.IoC.SimpleInjector;
using ZentaNor.Rest.Contracts;
using ClientSettings = ZentaNor.Client.Properties.Settings;

namespace ZentaNor.Client.IoCModules
{
    public class SettingsModule : BaseSimpleInjectorModule
    {
        public SettingsModule(ISimpleInjectorRegistrationFactory registrationsFactory)
            : base(registrationsFactory)
        {
        }

        /// <summary>
        /// Instance registrations capture the objects as they exist when this method runs. A new
        /// OpenedDocumentsSettings is created on each call, while the Default objects are whatever
        /// those static properties return at that moment.
        /// </summary>
        public override ICollection<IRegistration> GetRegistrations()
        {
            return new List<IRegistration>
            {
                RegistrationsFactory.InstanceRegistration<ILoggingSettings>(Settings.Default),
                RegistrationsFactory.InstanceRegistration<IAutoUpdateSettings>(Settings.Default),
                RegistrationsFactory.InstanceRegistration<IStampingSettings>(Settings.Default),
                RegistrationsFactory.InstanceRegistration<ICacheSettings>(Settings.Default),
                RegistrationsFactory.InstanceRegistration<IHostProcessSettings>(Settings.Default),
                RegistrationsFactory.InstanceRegistration<IProxySettings>(Settings.Default),
                RegistrationsFactory.InstanceRegistration<INotificationsSettings>(Settings.Default),
                RegistrationsFactory.InstanceRegistration<IDocumentNotificationsSettings>(Settings.Default),
                RegistrationsFactory.InstanceRegistration<INavigationSettings>(Settings.Default),
                RegistrationsFactory.InstanceRegistration<IProcessesSettings>(ClientSettings.Default),
                RegistrationsFactory.InstanceRegistration<IEmailFilingSettings>(Settings.Default),
                RegistrationsFactory.InstanceRegistration<IVisualSettings>(Settings.Default),
                RegistrationsFactory.InstanceRegistration<ILoginSettings>(Settings.Default),
                RegistrationsFactory.InstanceRegistration<IFolderCleaningSettings>(ClientSettings.Default),
                RegistrationsFactory.InstanceRegistration<IDocumentConversionSettings>(Settings.Default),
                RegistrationsFactory.InstanceRegistration<ISavingProcessSettings>(Settings.Default),
                RegistrationsFactory.InstanceRegistration<IOpenedDocumentsSettings>(new OpenedDocumentsSettings()),
                RegistrationsFactory.InstanceRegistration<IDataBaseConnectionSettings>(Settings.Default),
                RegistrationsFactory.InstanceRegistration<IDataBasePasswordSettings>(ClientSettings.Default),
                RegistrationsFactory.InstanceRegistration<IOpenDocumentsSettings>(Settings.Default),
                RegistrationsFactory.InstanceRegistration<ISaveAsDialogVisualSettings>(Settings.Default),
                RegistrationsFactory.InstanceRegistration<IOutlookViewSettings>(Settings.Default),
                RegistrationsFactory.InstanceRegistration<IFileNameFormatingSettings>(Settings.Default),
                RegistrationsFactory.InstanceRegistration<IWordCompareSettings>(Settings.Default),
                RegistrationsFactory.InstanceRegistration<IChromeExtensionSettings>(Settings.Default),
                RegistrationsFactory.InstanceRegistration<ILocalFoldersAccessSettings>(Settings.Default),
                RegistrationsFactory.InstanceRegistration<Common.Contracts.Interfaces.Infrastructure.ILocalizationSettingsAdapter>(Settings.Default)
            };
        }
    }
}
