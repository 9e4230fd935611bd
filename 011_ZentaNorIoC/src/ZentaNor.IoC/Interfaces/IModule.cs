/*
 * Contract for a group of registrations plus a separate set of override registrations.
 */
using System.Collections.Generic;

namespace ZentaNor.IoC.Interfaces
{
    public interface IModule
    {
        ICollection<IRegistration> GetRegistrations();

        ICollection<IRegistration> GetOverrideRegistrations();
    }
}
