/*
 * Declares registry checks for hard-disabled, soft-disabled and policy-controlled add-in state for
 * each Office application, enable calls for the hard and soft cases, and factories for WMI event
 * watchers. Each watcher reports registry changes through a callback that receives the affected
 * application. The hard-disabled and policy checks and watchers take an Office version, while the
 * soft-disabled ones do not.
 */
using System;

using System.Management;
using ZentaNor.Client.Common.Contracts.Enums;

namespace ZentaNor.Client.Common.Contracts.Interfaces.DisabledAddinsTracking
{
    public interface IDisabledAddinsRegistryWrapper
    {
        /// <summary>
        /// The nullable bool gives a third outcome besides true and false, so callers must handle
        /// null separately.
        /// </summary>
        bool? CheckPolicyValueForApplication(OfficeApplications officeApp, int version);
        bool CheckHardDisabledAddinForApplication(OfficeApplications officeApp, int version);

        bool CheckSoftDisabledAddinForApplication(OfficeApplications officeApp);

        void EnableHardDisabledAddin(OfficeApplicationType officeApp);

        void EnableSoftDisabledAddin(OfficeApplicationType officeApp);

		ManagementEventWatcher CreateHardDisabledEventWatcher(OfficeApplications officeApp, int version, string userIdentity, Action<OfficeApplications> registryChangedEventHandler);

		ManagementEventWatcher CreateSoftDisabledEventWatcher(OfficeApplications officeApp, string userIdentity, Action<OfficeApplications> registryChangedEventHandler);

		ManagementEventWatcher CreateDisabledByPoliciesEventWatcher(OfficeApplications officeApp, int version, string userIdentity, Action<OfficeApplications> registryChangedEventHandler);

    }
}
