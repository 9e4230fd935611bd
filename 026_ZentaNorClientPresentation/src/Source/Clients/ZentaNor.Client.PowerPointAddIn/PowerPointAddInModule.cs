/*
 * Supplies the PowerPoint add-in's container registrations, which consist of one mapping for the
 * resource culture manager.
 */
using System.Collections.Generic;
using ZentaNor.Client.Common.Contracts.Interfaces.Infrastructure;
using ZentaNor.IoC.Interfaces;
using ZentaNor.IoC.SimpleInjector;
using SimpleInjector;

namespace ZentaNor.Client.PowerPointAddIn;

public class PowerPointAddInModule : BaseSimpleInjectorModule
{
    public PowerPointAddInModule(ISimpleInjectorRegistrationFactory registrationsFactory)
        : base(registrationsFactory)
    {
    }

    public override ICollection<IRegistration> GetRegistrations()
    {
        // With the Singleton lifestyle, the container returns one shared
        // PowerPointResourceCultureManager for every IResourceCultureManager request.
        return new List<IRegistration>
        {
            RegistrationsFactory.TypeRegistration<IResourceCultureManager, PowerPointResourceCultureManager>(Lifestyle.Singleton),
        };
    }
}
