/*
 * Finds the IEmailParser implementations in the assembly that holds EmailDataReader and registers
 * each one as a singleton of its own concrete type. It also registers an array holding one
 * instance of each, which is built on first request, and then the reader.
 */
using System.Collections.Generic;
using System.Linq;

using ZentaNor.EmailData;
using ZentaNor.EmailData.Contracts;
using ZentaNor.IoC.Interfaces;
using ZentaNor.IoC.SimpleInjector;

using SimpleInjector;

namespace ZentaNor.Client.IoCModules
{
    public class EmailDataModule : BaseSimpleInjectorModule
    {
        private readonly IInjectionContainer container;

        public EmailDataModule(ISimpleInjectorRegistrationFactory registrationFactory, IInjectionContainer container)
            : base(registrationFactory)
        {
            this.container = container;
        }

        public override ICollection<IRegistration> GetRegistrations()
        {
            var result = new List<IRegistration>();
            // Found once and captured by the array delegate, so the array holds these types in
            // this order; with none found, the array is empty.
            var parserTypes = container.GetTypesToRegister<IEmailParser>(typeof(EmailDataReader).Assembly);
            foreach (var type in parserTypes)
            {
                result.Add(RegistrationsFactory.TypeRegistration(type, type, Lifestyle.Singleton));
            }

            result.Add(
                RegistrationsFactory.InstanceCreatorRegistration<IEmailParser[]>(
                    () =>
                    {
                        var parsers = new List<IEmailParser>();
                        foreach (var type in parserTypes)
                        {
                            // Resolving through the container, not with new, gives the same
                            // singleton instances that direct resolution of each parser type
                            // returns.
                            parsers.Add((IEmailParser)container.Resolve(type));
                        }

                        return parsers.ToArray();
                    },
                    Lifestyle.Singleton));

            result.Add(RegistrationsFactory.TypeRegistration<IEmailDataReader, EmailDataReader>(Lifestyle.Singleton));
            return result;
        }
    }
}
