/*
 * Detects whether the Office add-ins named ZentaNor.Client.<App>AddIn are blocked for the current
 * user and re-enables them by editing the registry. CheckCurrentAddinsState first reads
 * group-policy values for every OfficeApplicationType across Office versions 14, 15 and 16. It
 * then checks LoadBehavior and the Resiliency DisabledItems binary entries, but only for
 * applications that have no policy value. Each of these checks pushes one AddinStateMessage per
 * application onto the event stream. Activation runs when ActivateAddin is called directly or when
 * an Activate message arrives on that stream: it deletes matching DisabledItems entries, sets
 * LoadBehavior back to 3 when it holds another value and, for Outlook, adds the add-in to
 * DoNotDisableAddinList.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Text;
using Microsoft.Win32;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Common.Interfaces;
using ZentaNor.Client.Common.Models.Messages;
using ZentaNor.Client.COM;

namespace ZentaNor.Client.BusinessLogic
{
    public class AddinActivationAdapter : IAddinActivationAdapter
    {
        #region Fields
        /// <summary>
        /// The application enum name is inserted here, so OfficeApplicationType.OUTLOOK gives
        /// "ZentaNor.Client.OUTLOOKAddIn"; this string is the registry value name looked up under
        /// the policy, Addins and DoNotDisable keys.
        /// </summary>
        private static string ADDIN_NAME_FORMATTER = "ZentaNor.Client.{0}AddIn";
        /// <summary>
        /// For version 16 and OUTLOOK this becomes
        /// Software\Microsoft\Office\16.0\OUTLOOK\Resiliency\DisabledItems; the ".0" is part of the
        /// template because the version is passed as a bare integer.
        /// </summary>
        private static string HARD_DISABLED_ADDINS_PATH = @"Software\Microsoft\Office\{0}.0\{1}\Resiliency\DisabledItems";
        private static string ADDIN_POLICIES_PATH = @"Software\Policies\Microsoft\Office\{0}.0\{1}\Resiliency\AddinList";
        /// <summary>
        /// Lower-case substring matched against the lower-cased add-in name decoded from each
        /// DisabledItems entry, so every entry whose name contains it counts, whatever its case.
        /// </summary>
        private static string ZENTANOR_ADDIN_DISTINQUISH_MARK = "zentanor.client";

        /// <summary>
        /// Unlike the other templates, the version here is formatted by the caller with "F1",
        /// turning 16 into "16.0".
        /// </summary>
        private const string DO_NOT_DISABLE_ADDIN_LIST_REG_PATH = @"Software\Microsoft\Office\{0}\Outlook\Resiliency\DoNotDisableAddinList";
        private const int BOOT_LOAD_NOT_DISABLED_ADDIN_VALUE = 1;
        private const int SOFT_ENABLE_ADDII_VALUE = 3;
        private const string POLICY_ENABLE_ADDIN_VALUE = "1";

        private const string SOFT_DISABLED_ADDINS_REG_PATH = @"Software\Microsoft\Office\{0}\Addins\{1}";
        private const string SOFT_DISABLED_ADDINS_KEY = "LoadBehavior";
        private const int SOFT_ENABLED_ADDIN_STATE = 3;

        private readonly IEventStream eventStream;
        /// <summary>
        /// Every registry lookup that depends on a version loops over these three values, in this
        /// order.
        /// </summary>
        private readonly int[] SUPPORTED_OFFICE_VERSIONS = { 14, 15, 16 };
        /// <summary>
        /// All members of the enum are checked, so each policy pass pushes one message per member.
        /// </summary>
        private readonly OfficeApplicationType[] SUPPORTED_OFFICE_APPLICATIONS = (OfficeApplicationType[])Enum.GetValues(typeof(OfficeApplicationType));
        private readonly IRegistryAdapter registryAdapter;
        private readonly IExceptionLogger exceptionLogger;
        #endregion

        public AddinActivationAdapter(IEventStream eventStream, IRegistryAdapter registryAdapter, IExceptionLogger exceptionLogger)
        {
            this.eventStream = eventStream;
            this.registryAdapter = registryAdapter;
            this.exceptionLogger = exceptionLogger;

            // Lets other components trigger activation by pushing an Activate message instead of
            // calling ActivateAddin; SubscribeSafe is given the exception logger so that failures
            // in the handler are routed to it.
            eventStream.Of<AddinStateMessage>()
                .Where(message => message.Action == AddinStateAction.Activate)
                .Select(message => message.OfficeApplicationType)
                .SubscribeSafe(ActivateAddin, exceptionLogger);
        }

        #region Private Methods

        private static string GetSoftDisableRegPath(OfficeApplicationType officeApp)
        {
            string officeAppStr = officeApp.ToString();
            string ndAddinName = string.Format(ADDIN_NAME_FORMATTER, officeAppStr);
            return string.Format(SOFT_DISABLED_ADDINS_REG_PATH, officeAppStr, ndAddinName);
        }

        /// <summary>
        /// Only writes when CheckSoftDisable finds a LoadBehavior value other than 3; a missing
        /// value is left missing, so the key is not created.
        /// </summary>
        private void EnableSoftDisabledAddin(OfficeApplicationType officeApp)
        {
            if (!CheckSoftDisable(officeApp))
            {
                return;
            }

            var path = GetSoftDisableRegPath(officeApp);
            registryAdapter.SetKeyValue(RegistryHive.CurrentUser, path, SOFT_DISABLED_ADDINS_KEY, SOFT_ENABLE_ADDII_VALUE);
        }

        private void AddAddinToDoNotDisableAddinListForOutlook(int officeVersion)
        {
            // For example, 16 becomes "16.0" and the path ends in
            // Office\16.0\Outlook\Resiliency\DoNotDisableAddinList.
            var officeAppPath = string.Format(DO_NOT_DISABLE_ADDIN_LIST_REG_PATH, officeVersion.ToString("F1", CultureInfo.InvariantCulture));

            // The list key is never created here; if Outlook has not made it for this version,
            // that version is skipped.
            if (!registryAdapter.KeyExists(RegistryHive.CurrentUser, officeAppPath))
            {
                return;
            }

            var ndAddIn = string.Format(ADDIN_NAME_FORMATTER, OfficeApplications.Outlook);
            var existedAddinValue = registryAdapter.GetValue<int?>(RegistryHive.CurrentUser, officeAppPath, ndAddIn);

            // The three cases are: a value other than 1 is overwritten with 1, a missing value is
            // created as 1, and a value already equal to 1 is left alone.
            if (existedAddinValue.HasValue && existedAddinValue.Value != BOOT_LOAD_NOT_DISABLED_ADDIN_VALUE)
            {
                registryAdapter.SetKeyValue(RegistryHive.CurrentUser, officeAppPath, ndAddIn, BOOT_LOAD_NOT_DISABLED_ADDIN_VALUE);
            }
            else if (!existedAddinValue.HasValue)
            {
                registryAdapter.CreateSubKey(RegistryHive.CurrentUser, officeAppPath, ndAddIn, BOOT_LOAD_NOT_DISABLED_ADDIN_VALUE);
            }
        }

        private bool CheckSoftDisable(OfficeApplicationType officeApp)
        {
            var path = GetSoftDisableRegPath(officeApp);
            var enabled = registryAdapter.GetValue<int?>(RegistryHive.CurrentUser, path, SOFT_DISABLED_ADDINS_KEY);

            // A null result means the value or the key is absent, which counts as not disabled;
            // only a present value other than 3 counts as soft-disabled.
            if (enabled != null && enabled != SOFT_ENABLED_ADDIN_STATE)
            {
                return true;
            }

            return false;
        }
        #endregion

        #region IAddinActivationAdapter Implementation
        public bool CheckCurrentAddinsState()
        {
            try
            {
                bool addinWasSoftDisable = false;
                bool addinWasHardDisable = false;

                // Applications whose policy value is "1" or something else are settled by that
                // value; only those with no policy value at all go on to the registry checks.
                var addinsIsDisableByPolicy = CheckAddinsPolicy(out var addInsWithoutPolicies);

                if (addInsWithoutPolicies.Any())
                {
                    addinWasSoftDisable = CheckSoftDisabledAddinsState(addInsWithoutPolicies);
                    addinWasHardDisable = CheckHardDisabledAddinsState(addInsWithoutPolicies);
                }

                // True if any application is blocked by policy, by LoadBehavior or by a
                // DisabledItems entry.
                return addinsIsDisableByPolicy || addinWasSoftDisable || addinWasHardDisable;
            }
            catch (Exception ex)
            {
                exceptionLogger.Log(ex);
                // A failure part-way through reports "not disabled", even though messages for the
                // applications already checked may have been pushed.
                return false;
            }
        }

        public void ActivateAddin(OfficeApplicationType officeApp)
        {
            try
            {
                // Both steps run for the one application, across all supported versions for the
                // hard-disable step.
                EnableHardDisabledAddin(officeApp);
                EnableSoftDisabledAddin(officeApp);
            }
            catch (Exception ex)
            {
                exceptionLogger.Log(ex);
            }
        }

        private void EnableHardDisabledAddin(OfficeApplicationType officeApp)
        {
            foreach (int officeVersion in SUPPORTED_OFFICE_VERSIONS)
            {
                // Passing true deletes the first DisabledItems value whose decoded name contains
                // the mark; the returned name is not needed here.
                GetHardDisabledAddinsValue(officeVersion, officeApp, true);

                if (officeApp == OfficeApplicationType.OUTLOOK)
                {
                    AddAddinToDoNotDisableAddinListForOutlook(officeVersion);
                }
            }
        }

        private bool CheckSoftDisabledAddinsState(List<OfficeApplicationType> officeApplications)
        {
            bool result = false;

            foreach (var officeApplication in officeApplications)
            {
                // The try is per application, so one failing lookup does not stop the others; an
                // application whose check throws gets no message.
                try
                {
                    bool addinIsDisable = CheckSoftDisable(officeApplication);

                    if (addinIsDisable)
                    {
                        result = true;
                    }

                    AddinStateMessage message = new AddinStateMessage
                    {
                        Action = AddinStateAction.Update,
                        OfficeApplicationType = officeApplication,
                        AddinDisablingType = AddinDisabledType.Registry,
                        AddinState = addinIsDisable ? AddinState.Disable : AddinState.Enable
                    };
                    eventStream.Push(message);
                }
                catch (Exception ex)
                {
                    exceptionLogger.Log(ex);
                }
            }

            return result;
        }

        private bool CheckHardDisabledAddinsState(List<OfficeApplicationType> officeApplications)
        {
            var result = false;

            foreach (OfficeApplicationType officeApplication in officeApplications)
            {
                bool addinWasHardDisable = false;
                // Stops at the first version that has a matching entry, so the message reports
                // Disable if any of 14, 15 or 16 blocks the add-in.
                foreach (int officeVersion in SUPPORTED_OFFICE_VERSIONS)
                {
                    const bool removeBinaryValue = false;
                    // Called with false so the entry is only reported and not deleted; this helper
                    // catches and logs its own exceptions and then returns null.
                    var binaryValueKey = GetHardDisabledAddinsValue(officeVersion, officeApplication, removeBinaryValue);

                    if (binaryValueKey != null)
                    {
                        addinWasHardDisable = true;
                        result = true;
                        break;
                    }
                }

                AddinStateMessage message = new AddinStateMessage
                {
                    Action = AddinStateAction.Update,
                    OfficeApplicationType = officeApplication,
                    AddinDisablingType = AddinDisabledType.HKey,
                    AddinState = addinWasHardDisable ? AddinState.Disable : AddinState.Enable
                };

                eventStream.Push(message);
            }

            return result;
        }

        private bool CheckAddinsPolicy(out List<OfficeApplicationType> addInsWithoutPolicies)
        {
            // A policy result equal to false means the policy blocks the add-in; true leaves
            // policyAddinState at Enable.
            const bool EnableAddinValue = false;
            var result = false;
            addInsWithoutPolicies = new List<OfficeApplicationType>();

            foreach (OfficeApplicationType officeApplationType in SUPPORTED_OFFICE_APPLICATIONS)
            {
                var allowAdd = CheckAddInPolicyForApplication(officeApplationType);

                AddinState policyAddinState = AddinState.Enable;
                if (allowAdd == null)
                {
                    addInsWithoutPolicies.Add(officeApplationType);
                    policyAddinState = AddinState.Skipped;
                }
                else if (allowAdd == EnableAddinValue)
                {
                    policyAddinState = AddinState.Disable;
                    result = true;
                }

                AddinStateMessage message = new AddinStateMessage
                {
                    Action = AddinStateAction.Update,
                    OfficeApplicationType = officeApplationType,
                    AddinDisablingType = AddinDisabledType.Policy,
                    AddinState = policyAddinState
                };

                eventStream.Push(message);
            }
            return result;
        }

        /// <summary>
        /// Returns null when no version has a value, false as soon as any version's value is not
        /// "1", and true when at least one version has "1" and none checked had another value. For
        /// example, 14 = "1" and 15 = "0" gives false.
        /// </summary>
        private bool? CheckAddInPolicyForApplication(OfficeApplicationType officeApplcationType)
        {
            const string EnablePolicyValue = @"1";

            bool? result = null;
            var officeAppStr = officeApplcationType.ToString();
            var ndAddinName = string.Format(ADDIN_NAME_FORMATTER, officeAppStr);

            foreach (int officeVersion in SUPPORTED_OFFICE_VERSIONS)
            {
                var path = string.Format(ADDIN_POLICIES_PATH, officeVersion, officeAppStr);
                var addinPolicyValue = registryAdapter.GetValue<string>(RegistryHive.CurrentUser, path, ndAddinName);

                if (addinPolicyValue != null)
                {
                    if (addinPolicyValue == EnablePolicyValue)
                    {
                        result = true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            return result;
        }


        private string GetHardDisabledAddinsValue(int officeVersion, OfficeApplicationType officeApplication, bool removeValue = false)
        {
            var path = string.Format(HARD_DISABLED_ADDINS_PATH, officeVersion, officeApplication.ToString());
            string result = null;

            RegistryKey key = null;
            try
            {
                // Opened writable because the same helper may delete a value; a missing key yields
                // null.
                key = Registry.CurrentUser.OpenSubKey(path, true);
                
                if (key == null)
                {
                    return result;
                }

                foreach (string valueKeyName in key.GetValueNames())
                {
                    // Only binary values are parsed; values of other kinds under DisabledItems are
                    // ignored.
                    if (key.GetValueKind(valueKeyName) == RegistryValueKind.Binary)
                    {
                        byte[] buf = (byte[])key.GetValue(valueKeyName);
                        int length = 0;
                        using (BinaryReader br = new BinaryReader(new MemoryStream(buf)))
                        {
                            // Each entry starts with a 32-bit field that is skipped, then a 32-bit
                            // byte count for the name, read little-endian.
                            br.ReadInt32(); // Ignore
                            length = br.ReadInt32();
                            br.Close();
                        }

                        // The name begins at byte offset 12 and spans length bytes, so the buffer
                        // must hold at least 12 + length bytes or the entry is skipped.
                        if (buf.Length >= 12 + length)
                        {
                            // The stored length includes a two-byte UTF-16 terminator, which is
                            // dropped; a length of 10 decodes bytes 12 to 19 into four characters.
                            var addinName = Encoding.Unicode.GetString(buf, 12, length - 2);

                            if (addinName.ToLower().Contains(ZENTANOR_ADDIN_DISTINQUISH_MARK))
                            {
                                if (removeValue)
                                {
                                    key.DeleteValue(valueKeyName);
                                }
                                else
                                {
                                    result = valueKeyName;
                                }
                                // Only the first matching entry per key is removed or reported.
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                exceptionLogger.Log(exc);
            }
            finally
            {
                // Runs on every path, including the early return when the key is missing; a null
                // key is skipped.
                key?.Close();
            }

            return result;
        }

        #endregion
    }
}
