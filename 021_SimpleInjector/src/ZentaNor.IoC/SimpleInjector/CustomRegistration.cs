/*
 * Lets a caller run arbitrary registration code against the raw SimpleInjector container.
 */
using System;
using ZentaNor.IoC.Interfaces;
using SimpleInjector;

namespace ZentaNor.IoC.SimpleInjector
{
    public class CustomRegistration : IRegistration
    {
        private readonly Action<Container> registrationAction;

        public CustomRegistration(Action<Container> registrationAction)
        {
            this.registrationAction = registrationAction;
        }

        public void Register(IInjectionContainer container)
        {
            // The action runs only when the target is the SimpleInjector wrapper; for any other
            // container nothing happens and no error is raised.
            if (container is SimpleInjectorWrapper wrapper)
            {
                registrationAction(wrapper.Container);
            }
        }
    }
}
