/*
 * Decides whether a new registration replaces an existing one during container building.
 */
using ZentaNor.IoC.Interfaces;

namespace ZentaNor.IoC.SimpleInjector
{
    public interface IRegistrationsComparer
    {
        bool WillOverride(IRegistration existing, IRegistration newRegistration);
    }
}
