/*
 * Declares starting and stopping of disabled add-in tracking, a check of the current add-in state,
 * and add-in activation for one Office application.
 */
using ZentaNor.Client.Common.Contracts.Enums;

namespace ZentaNor.Client.Common.Contracts.Interfaces.DisabledAddinsTracking
{
    public interface IAddinActivationAdapter
    {
        void StartDisabledAddinsTracking();
        void StopDisabledAddinsTracking();
        bool CheckCurrentAddinsState();
        void ActivateAddin(OfficeApplicationType officeApp);
    }
}
