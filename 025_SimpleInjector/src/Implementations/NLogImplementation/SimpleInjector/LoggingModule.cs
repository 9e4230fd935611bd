/*
 * Registers both the NLog logger interface and the project's own logger interface so that each
 * consuming class receives a LoggerProxy closed over that consumer's implementation type, with
 * singleton lifestyle.
 */
using System.Collections.Generic;
using ZentaNor.IoC.Interfaces;
using ZentaNor.IoC.SimpleInjector;
using ZentaNor.Logger.Enums;

namespace ZentaNor.Logger.NLogImplementation.SimpleInjector {
    public class LoggingModule: BaseSimpleInjectorModule {
        public LoggingModule(ISimpleInjectorRegistrationFactory registrationFactory) : base(registrationFactory) {
        }

        public override ICollection<IRegistration> GetRegistrations() {
            // The last argument skips resolutions that have no consumer, such as resolving the
            // interface directly from the container. The type factory reads
            // c.Consumer.ImplementationType, so it depends on that check.
            return new List<IRegistration> {
				this.RegistrationsFactory.FactoryConditionalRegistration(typeof(NLog.ILogger),c=>typeof(LoggerProxy<>).MakeGenericType(c.Consumer.ImplementationType),global::SimpleInjector.Lifestyle.Singleton,c=>c.Consumer != null),
				this.RegistrationsFactory.FactoryConditionalRegistration(typeof(global::ZentaNor.Logger.ILogger),c=>typeof(LoggerProxy<>).MakeGenericType(c.Consumer.ImplementationType),global::SimpleInjector.Lifestyle.Singleton,c=>c.Consumer != null)
			};
        }
    }
}
