/*
 * Contract for creating a container, either standalone or with a parent container.
 */
namespace ZentaNor.IoC.Interfaces
{
    public interface IInjectionContainerBuilder
    {
        IInjectionContainer InitializeContainer();

        IInjectionContainer InitializeContainer(IInjectionContainer parentContainer);
    }
}
