/*
 * A unit of setup that applies itself to a given container.
 */
namespace ZentaNor.IoC.Interfaces
{
    public interface IRegistration
    {
        void Register(IInjectionContainer container);
    }
}
