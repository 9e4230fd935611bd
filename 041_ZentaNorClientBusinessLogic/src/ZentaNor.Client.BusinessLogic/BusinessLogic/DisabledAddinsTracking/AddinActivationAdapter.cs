/*
 * Tracks whether the product's Office add-in is enabled in each installed Office application and
 * reports every change on the event stream. Installed products and their major versions are loaded
 * on a background task under a semaphore. Tracking first tries to place WMI registry watchers
 * (hard-disabled, soft-disabled and policy) for each product. If any watcher cannot be created, it
 * falls back to polling every ten seconds. Each check publishes SetState messages. A GetState
 * message instead makes the adapter re-enable the hard- and soft-disabled add-in for that
 * application.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Security.Principal;
using System.Threading;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Interfaces.DisabledAddinsTracking;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Infrastructure;
using System.Management;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using OfficeApplications = ZentaNor.Client.Common.Contracts.Enums.OfficeApplications;
using AddinDisabledType = ZentaNor.Client.Common.Contracts.Enums.AddinDisabledType;
using OfficeApplicationType = ZentaNor.Client.Common.Contracts.Enums.OfficeApplicationType;
using AddinStateAction = ZentaNor.Client.Common.Contracts.Enums.AddinStateAction;
using AddinState = ZentaNor.Client.Common.Contracts.Enums.AddinState;

namespace ZentaNor.Client.BusinessLogic.DisabledAddinsTracking
{
    public class AddinActivationAdapter : IAddinActivationAdapter
    {
        /// <summary>
        /// Polling interval in seconds, used only when WMI watchers cannot be created.
        /// </summary>
        private const double UpdateAddinStateTime = 10; //10 seconds

        private readonly IEventStream eventStream;
        private readonly IExceptionLogger exceptionLogger;
        private readonly INotificationsSettingsAdapter notificationsSettingsAdapter;
        private readonly IDisabledAddinsRegistryWrapper disabledAddinsRegistryWrapper;
        private readonly ITaskFactoryHelper taskFactoryHelper;

        /// <summary>
        /// Holds the polling subscription. It is set only in the fallback mode and is disposed on
        /// stop.
        /// </summary>
        private SerialDisposable checkDisabledAddinsTimer;

        private List<ManagementEventWatcher> registryEventWatchers;
        /// <summary>
        /// Maps each installed application to its file major version, with 0 when no version info
        /// is available. It is filled asynchronously by the constructor.
        /// </summary>
        private Dictionary<OfficeApplications, int> installedProducts;
        /// <summary>
        /// Single-slot semaphore that serializes filling installedProducts with the WMI watcher
        /// setup.
        /// </summary>
        private SemaphoreSlim installedProductsSemaphore;

        public AddinActivationAdapter(IEventStream eventStream, IExceptionLogger exceptionLogger,
            IOfficeInstalledProductsChecker productChecker,
            INotificationsSettingsAdapter notificationsSettingsAdapter,
            IDisabledAddinsRegistryWrapper disabledAddinsRegistryWrapper,
            ITaskFactoryHelper taskFactoryHelper)
        {
            this.eventStream = eventStream;
            this.exceptionLogger = exceptionLogger;
            this.notificationsSettingsAdapter = notificationsSettingsAdapter;
            this.disabledAddinsRegistryWrapper = disabledAddinsRegistryWrapper;
            this.taskFactoryHelper = taskFactoryHelper;

            installedProductsSemaphore = new SemaphoreSlim(1, 1);

            registryEventWatchers = new List<ManagementEventWatcher>();

            taskFactoryHelper.StartNew(() =>
            {
                installedProductsSemaphore.Wait();
                // The version is needed later, because the hard-disabled and policy checks and
                // watchers are keyed by it.
                installedProducts = productChecker.GetInstalledMicrosoftOfficeProducts(true)
                    .ToDictionary(appInfo => appInfo.ApplicationType, appInfo => appInfo.VersionInfo?.FileMajorPart ?? 0);
                installedProductsSemaphore.Release();
            });

            // GetState requests re-enable the add-in through ActivateAddin. SubscribeSafe routes
            // any failure to the exception logger.
            eventStream.Of<AddinStateMessage>()
                .Where(message => message.Action == AddinStateAction.GetState)
                .Select(message => message.OfficeApplicationType)
                .SubscribeSafe(ActivateAddin, exceptionLogger);
        }

        /// <summary>
        /// Creates three watchers per installed product, keyed to the current user's SID. It
        /// returns false at the first watcher that comes back null. Watchers created before that
        /// point remain in registryEventWatchers for the caller to stop.
        /// </summary>
        private bool StartWMIMonitoring()
        {
            installedProductsSemaphore.Wait();            
            try
            {
                var identity = WindowsIdentity.GetCurrent();
                var userIdentity = identity.User.Value;

                foreach (KeyValuePair<OfficeApplications, int> installedProduct in installedProducts)
                {
                    if (!TryCreateEventWatcher(() =>
                    disabledAddinsRegistryWrapper.CreateHardDisabledEventWatcher(installedProduct.Key, installedProduct.Value,
                    userIdentity, AddinStateRegistryChanged)))
                    {
                        return false;
                    }
        
                    if (!TryCreateEventWatcher(() => 
                    disabledAddinsRegistryWrapper.CreateSoftDisabledEventWatcher(installedProduct.Key, userIdentity, AddinStateRegistryChanged)))
                    {
                        return false;
                    }
        
                    if (!TryCreateEventWatcher(() =>
                    disabledAddinsRegistryWrapper.CreateDisabledByPoliciesEventWatcher(installedProduct.Key, installedProduct.Value,
                        userIdentity, AddinStateRegistryChanged)))
                    {
                        return false;
                    }
                }

                return true;
            }
            finally
            {
                // Released in finally so an exception during setup cannot leave the semaphore
                // held.
                installedProductsSemaphore.Release();
            }
        }

        /// <summary>
        /// Keeps non-null watchers so StopEventWatchers can stop and dispose them later. A null
        /// watcher signals failure.
        /// </summary>
        private bool TryCreateEventWatcher(Func<ManagementEventWatcher> createFunc)
        {
            ManagementEventWatcher watcher = createFunc();
            if (watcher != null)
            {
                registryEventWatchers.Add(watcher);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Watcher callback. It re-runs the state check for the changed application on a background
        /// task, using the version stored for that application.
        /// </summary>
        private void AddinStateRegistryChanged(OfficeApplications officeApplication)
        {
            taskFactoryHelper.StartNew(() => IsAddinForApplicationEnabled(officeApplication,
                installedProducts[officeApplication]));
        }
        private void PushMessageAboutDisabledAddin(bool disabled, OfficeApplications type, AddinDisabledType disabledType)
        {
            var addinStateMessage = new AddinStateMessage
            {
                Action = AddinStateAction.SetState,
                OfficeApplicationType = (OfficeApplicationType)type,
                AddinDisablingType = disabledType,
                AddinState = disabled ? AddinState.Disabled : AddinState.Enabled
            };

            eventStream.Push(addinStateMessage);
        }

        /// <summary>
        /// Order of precedence: a policy value, when present, decides everything. Next a hard
        /// disable, then a soft disable. The Hard state is published as Enabled before soft is
        /// checked. For example, with no policy, hard false and soft true, it pushes Hard Enabled,
        /// then Soft Disabled, and returns false.
        /// </summary>
        private bool? IsAddinForApplicationEnabled(OfficeApplications app, int version)
        {
            var policyValue = disabledAddinsRegistryWrapper.CheckPolicyValueForApplication(app, version);

            if (policyValue.HasValue)
            {
                // A policy value of true means enabled, so the disabled flag is its negation.
                PushMessageAboutDisabledAddin(!policyValue.Value, app, AddinDisabledType.ByPolicy);
                return policyValue;
            }

            bool hardDisabled = disabledAddinsRegistryWrapper.CheckHardDisabledAddinForApplication(app, version);
            bool softDisabled = disabledAddinsRegistryWrapper.CheckSoftDisabledAddinForApplication(app);

            if (hardDisabled)
            {
                PushMessageAboutDisabledAddin(true, app, AddinDisabledType.Hard);
                return false;
            }

            PushMessageAboutDisabledAddin(false, app, AddinDisabledType.Hard);


            if (softDisabled)
            {
                PushMessageAboutDisabledAddin(true, app, AddinDisabledType.Soft);
                return false;
            }

            PushMessageAboutDisabledAddin(false, app, AddinDisabledType.Soft);
            return true;
        }

        private void StopEventWatchers()
        {
            foreach (ManagementEventWatcher watcher in registryEventWatchers)
            {
                watcher.Stop();
                watcher.Dispose();
            }
        }


        /// <summary>
        /// Runs on a background task and does nothing when the setting disables the check. With
        /// working WMI watchers, one immediate check sets the initial state. Otherwise any partial
        /// watchers are stopped and a timer checks at once, then every ten seconds.
        /// </summary>
        public void StartDisabledAddinsTracking()
        {
            taskFactoryHelper.StartNew(() =>
            {
                if (!notificationsSettingsAdapter.IsCheckDisabledAddinsEnabled())
                {
                    return;
                }

                if (StartWMIMonitoring())
                {
                    CheckCurrentAddinsState();
                    return;
                }

                StopEventWatchers();

                checkDisabledAddinsTimer = new SerialDisposable();
                checkDisabledAddinsTimer.Disposable = Observable.Timer(DateTimeOffset.Now, TimeSpan.FromSeconds(UpdateAddinStateTime))
                    .Subscribe(_ => { CheckCurrentAddinsState(); });
            });
        }

        /// <summary>
        /// Safe to call when only one mode was started, because the timer may be null and the
        /// watcher list may be empty.
        /// </summary>
        public void StopDisabledAddinsTracking()
        {
            checkDisabledAddinsTimer?.Dispose();
            StopEventWatchers();
        }

        /// <summary>
        /// Checks every installed product and publishes each state. isAppDisabled becomes true at
        /// the first application whose add-in is disabled and is not changed afterwards. The final
        /// value comes from NullCheck. Any exception is logged and reported as false.
        /// </summary>
        public bool CheckCurrentAddinsState()
        {
            try
            {
                bool? isAppDisabled = null;

                foreach (KeyValuePair<OfficeApplications, int> installedProduct in installedProducts)
                {
                    bool? isAddinEnabled = IsAddinForApplicationEnabled(installedProduct.Key, installedProduct.Value);

                    if (isAddinEnabled.HasValue && !isAddinEnabled.Value && !isAppDisabled.HasValue)
                    {
                        isAppDisabled = !isAddinEnabled;
                    }
                }

                return isAppDisabled.NullCheck(i => i.Value);
            }
            catch (Exception ex)
            {
                exceptionLogger.Log(ex);
                return false;
            }
        }

        /// <summary>
        /// Re-enables the hard-disabled entry first, then the soft-disabled one. A failure is
        /// logged, and the remaining step is skipped if the first one throws.
        /// </summary>
        public void ActivateAddin(OfficeApplicationType officeApp)
        {
            try
            {
                disabledAddinsRegistryWrapper.EnableHardDisabledAddin(officeApp);
                disabledAddinsRegistryWrapper.EnableSoftDisabledAddin(officeApp);
            }
            catch (Exception ex)
            {
                exceptionLogger.Log(ex);
            }
        }
    }
}
