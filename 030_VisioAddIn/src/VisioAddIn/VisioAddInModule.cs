/*
 * Supplies the Visio add-in's container registrations for the resource culture manager, key
 * interception and the raster export settings provider.
 */
using ZentaNor.Client.AddIn;
using ZentaNor.Client.AddIn.IoC;
using ZentaNor.Client.Common.Contracts.Interfaces.ImageConversion;
using ZentaNor.Client.Common.Contracts.Interfaces.Infrastructure;
using ZentaNor.IoC.Interfaces;
using ZentaNor.IoC.SimpleInjector;
using SimpleInjector;
using System.Collections.Generic;

namespace ZentaNor.Client.VisioAddIn
{
    public class VisioAddInModule : BaseSimpleInjectorModule
    {
        public VisioAddInModule(ISimpleInjectorRegistrationFactory registrationsFactory) : base(registrationsFactory)
        {
        }

        public override ICollection<IRegistration> GetRegistrations()
        {
            // The culture manager and key interception are registered as Singleton, so the
            // container shares one instance of each. The raster export settings provider passes no
            // lifestyle argument.
            ICollection<IRegistration> registrations = new List<IRegistration>
            {
                RegistrationsFactory.TypeRegistration<IResourceCultureManager, VisioResourceCultureManager>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<InterceptKeys, VisioInterceptKeys>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IRasterExportSettingsProvider, RasterExportSettingsProvider>(),
            };

            return registrations;
        }
    }
}
