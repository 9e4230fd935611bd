/*
 * Declares the Excel-specific container registrations in two sets: plain registrations and
 * override registrations. The plain set maps resource culture management, key interception and
 * attach-match settings to Excel implementations. The override set maps the file-name validator.
 */
using System.Collections.Generic;
using ZentaNor.Client.AddIn;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Interfaces.Infrastructure;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.IoC.Interfaces;
using ZentaNor.IoC.SimpleInjector;
using SimpleInjector;

namespace ZentaNor.Client.ExcelAddIn
{
    public class ExcelAddInModule : BaseSimpleInjectorModule
    {
        public ExcelAddInModule(ISimpleInjectorRegistrationFactory registrationsFactory)
            : base(registrationsFactory)
        {
        }

        public override ICollection<IRegistration> GetRegistrations()
        {
            // All three are singletons, so for example ExcelAddIn and any other consumer of
            // IAttachMatchSettings share one AttachMatchSettings instance.
            return new List<IRegistration>
            {
                RegistrationsFactory.TypeRegistration<IResourceCultureManager, ExcelResourceCultureManager>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<InterceptKeys, ExcelInterceptKeys>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IAttachMatchSettings, AttachMatchSettings>(Lifestyle.Singleton)
            };
        }

        public override ICollection<IRegistration> GetOverrideRegistrations()
        {
            // The file-name validator is returned here rather than in GetRegistrations because
            // this set is kept separate as overrides.
            return new List<IRegistration>
            {
                RegistrationsFactory.TypeRegistration<IFileNameValidator, ExcelFileNameValidator>(Lifestyle.Singleton)
            };
        }
    }
}
