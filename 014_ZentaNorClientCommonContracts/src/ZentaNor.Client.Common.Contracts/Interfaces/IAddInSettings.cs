/*
 * Exposes one getter that returns an AddInApplicationType value.
 */
using ZentaNor.Client.Common.Contracts.Enums;

namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface IAddInSettings
    {
        AddInApplicationType GetForceOpenSaveToZentaNor();
    }
}
