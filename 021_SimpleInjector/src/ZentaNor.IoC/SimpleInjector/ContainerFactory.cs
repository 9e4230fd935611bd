/*
 * Creates a fresh SimpleInjector container and returns it wrapped behind the library's
 * injection-container interface.
 */
using ZentaNor.IoC.Interfaces;
using SimpleInjector;

namespace ZentaNor.IoC.SimpleInjector
{
    public static class ContainerFactory
    {
        public static IInjectionContainer CreateContainer()
        {
            var container = new Container();

            return new SimpleInjectorWrapper(container);
        }
    }
}
