/*
 * Adapter contract for checking add-in states and activating the add-in for an Office application.
 */
using ZentaNor.Client.Common.Infrastructure;

namespace ZentaNor.Client.Common.Interfaces
{
    public interface IAddinActivationAdapter
    {
        bool CheckCurrentAddinsState();

        void ActivateAddin(OfficeApplicationType officeApp);
    }
}
