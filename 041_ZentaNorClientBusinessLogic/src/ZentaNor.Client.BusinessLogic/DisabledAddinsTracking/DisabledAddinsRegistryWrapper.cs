/*
 * Reads and resets the registry values through which Office turns off this product's add-ins, and
 * subscribes to changes in them through WMI. A soft disable is a LoadBehavior other than 3. A hard
 * disable is a binary DisabledItems entry whose path contains "zentanor.client". Policies sit
 * under the Policies AddinList key. The Check methods read each state, the Enable methods rewrite
 * or delete the values, and the Create…EventWatcher methods start watchers that pass the
 * application to a callback when the matching key changes.
 */
using System;
using System.IO;
using System.Text;
using Microsoft.Win32;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Interfaces.DisabledAddinsTracking;
using System.Management;
using ZentaNor.Client.Common.Infrastructure.Tracing;

namespace ZentaNor.Client.BusinessLogic.DisabledAddinsTracking
{
  public class DisabledAddinsRegistryWrapper : IDisabledAddinsRegistryWrapper
  {
    private const string OutlookResiliencyRegPath = "Software\\Microsoft\\Office\\{0}.0\\Outlook\\Resiliency";
    private const string DoNotDisableAddinListKeyName = "DoNotDisableAddinList";
    private const string DoNotDisableAddinListRegPath = "Software\\Microsoft\\Office\\{0}.0\\Outlook\\Resiliency\\DoNotDisableAddinList";
    private const int BootLoadNotDisabledAddinValue = 1;
    private const int SoftEnableAddinValue = 3;
    private const string PolicyEnableAddinValue = "1";

    private const string SoftDisabledAddinRegPath = @"Software\Microsoft\Office\{0}\Addins\{1}";
    private const string VisioSoftDisabledAddinRegPath = @"Software\Microsoft\{0}\Addins\{1}";
    private const string SoftDisabledAddinKey = "LoadBehavior";
    private const int SoftEnabledAddinState = 3;
    private const string AddinNameFormat = "ZentaNor.Client.{0}AddIn";

    private const string HardDisabledAddinsPath = "Software\\Microsoft\\Office\\{0}.0\\{1}\\Resiliency\\DisabledItems";
    private const string AddinPoliciesPath = "Software\\Policies\\Microsoft\\Office\\{0}.0\\{1}\\Resiliency\\AddinList";
    private const string ZentaNorAddinDistinquishMark = "zentanor.client";

    private const string QueryPoliciesFormat = "SELECT * FROM RegistryTreeChangeEvent WHERE Hive = 'HKEY_USERS' AND RootPath = '{0}\\\\Software\\\\Policies\\\\Microsoft\\\\office\\\\{1}.0\\\\{2}'";
    private const string QueryHardDisabledAddinsFormat = "SELECT * FROM RegistryKeyChangeEvent WHERE Hive = 'HKEY_USERS' AND KeyPath = '{0}\\\\Software\\\\Microsoft\\\\Office\\\\{1}.0\\\\{2}\\\\Resiliency\\\\DisabledItems'";
    private const string QuerySoftDisabledAddinsFormat = "SELECT * FROM RegistryValueChangeEvent WHERE Hive = 'HKEY_USERS' AND KeyPath = '{0}\\\\Software\\\\Microsoft\\\\Office\\\\{1}\\\\Addins\\\\{2}' AND ValueName='LoadBehavior'";
    private const string QueryVisioSoftDisabledAddinFormat = "SELECT * FROM RegistryValueChangeEvent WHERE Hive = 'HKEY_USERS' AND KeyPath = '{0}\\\\Software\\\\Microsoft\\\\{1}\\\\Addins\\\\{2}' AND ValueName='LoadBehavior'";

    private readonly IRegistryAdapter registryAdapter;
    private readonly IExceptionLogger exceptionLogger;
    /// <summary>
    /// These are Office major versions. Paths format them as "{0}.0", so 16 gives Office\16.0. Only
    /// EnableHardDisabledAddin iterates them; the other public methods get the version from the
    /// caller.
    /// </summary>
    private readonly int[] supportedOfficeVersions = new int[3] { 14, 15, 16 };

    public DisabledAddinsRegistryWrapper(IRegistryAdapter registryAdapter, IExceptionLogger exceptionLogger)
    {
      this.registryAdapter = registryAdapter;
      this.exceptionLogger = exceptionLogger;
    }

    /// <summary>
    /// For Outlook this yields
    /// Software\Microsoft\Office\Outlook\Addins\ZentaNor.Client.OutlookAddIn. Visio drops the
    /// Office segment, giving Software\Microsoft\Visio\Addins\ZentaNor.Client.VisioAddIn. No
    /// version appears in either path.
    /// </summary>
    private string GetSoftDisableRegPath(OfficeApplicationType officeApp)
    {
      var officeAppType = officeApp.ToString();
      var addInName = string.Format(AddinNameFormat, officeAppType);
      var path = (officeApp == OfficeApplicationType.Visio) ? VisioSoftDisabledAddinRegPath : SoftDisabledAddinRegPath;
      return string.Format(path, officeAppType, addInName);
    }

    /// <summary>
    /// This method provide update on setup to the corresponding registry value. When Microsoft Office adds an add-in
    /// to the "DisabledItems" registry key, Office records the reason why the add-in was disabled. This value
    /// records whether the add-in was a "StartupItem" (added to the "DisabledItems" registry key because the add-in
    /// caused a crash at startup) or a "DeferredItem" (added to the "DisabledItems" registry key because the add-in
    /// caused a crash after startup). If this value for CrashReason is set to 1, the add-in is not recorded and
    /// will not be disabled in the future.
    /// https://support.microsoft.com/en-au/help/3084452/suppressing-future-crashes-for-an-office-add-in "CrashReason" section for details
    /// </summary>
    private void AddAddinToDoNotDisableAddinListForOutlook(int officeVersion)
    {
      var outlookResiliencyRegPath = string.Format(OutlookResiliencyRegPath, officeVersion);
      // Nothing is written when this version's Outlook Resiliency key is absent.
      if (!registryAdapter.KeyExists(RegistryHive.CurrentUser, outlookResiliencyRegPath, false))
        return;

      var doNotDisableAddinListRegPath = string.Format(DoNotDisableAddinListRegPath, officeVersion);
      if (!registryAdapter.KeyExists(RegistryHive.CurrentUser, doNotDisableAddinListRegPath, false))
      {
        // The DoNotDisableAddinList subkey is created on demand under Resiliency. If creating it
        // fails, the method stops.
        if (!registryAdapter.CreateSubKey(RegistryHive.CurrentUser, outlookResiliencyRegPath, DoNotDisableAddinListKeyName, false))
          return;
      }

      var addInName = string.Format(AddinNameFormat, OfficeApplications.Outlook);
      var statusOfAddInKey = registryAdapter.GetValue<int?>(RegistryHive.CurrentUser, doNotDisableAddinListRegPath, addInName, false);
      // The value is forced to 1 whether it holds another number or is missing. When it already
      // equals 1, nothing is written.
      if (statusOfAddInKey.HasValue && statusOfAddInKey.Value != BootLoadNotDisabledAddinValue)
      {
        registryAdapter.SetKeyValue(RegistryHive.CurrentUser, doNotDisableAddinListRegPath, addInName, BootLoadNotDisabledAddinValue);
      }
      else if (!statusOfAddInKey.HasValue)
      {
        registryAdapter.CreateSubKey(RegistryHive.CurrentUser, doNotDisableAddinListRegPath, addInName, BootLoadNotDisabledAddinValue);
      }
    }

    private bool CheckSoftDisable(OfficeApplicationType officeApp)
    {
      var path = GetSoftDisableRegPath(officeApp);

      var softDisableAddinValue = registryAdapter.GetValue<int?>(RegistryHive.CurrentUser, path, SoftDisabledAddinKey);
      // A missing LoadBehavior counts as enabled, and any present value other than 3 counts as
      // soft-disabled.
      if (softDisableAddinValue.HasValue && softDisableAddinValue.Value != SoftEnabledAddinState)
        return true;

      return false;
    }

    private string GetHardDisabledAddinsValue(int officeVersion, OfficeApplicationType officeApplication, bool removeValue = false)
    {
      var officeHardDisabledAddinsRegPath = string.Format(HardDisabledAddinsPath, officeVersion, officeApplication);

      string result = null;
      RegistryKey hardDisabledAddinsRegistryKey = null;
      try
      {
        // The key is opened writable because removeValue mode deletes from it. A missing key
        // returns null.
        hardDisabledAddinsRegistryKey = Registry.CurrentUser.OpenSubKey(officeHardDisabledAddinsRegPath, true);
        if (hardDisabledAddinsRegistryKey == null)
          return result;

        var valueNames = hardDisabledAddinsRegistryKey.GetValueNames();
        foreach (var valueName in valueNames)
        {
          // Only binary values are parsed; other kinds are skipped.
          if (hardDisabledAddinsRegistryKey.GetValueKind(valueName) != RegistryValueKind.Binary)
            continue;

          var disabledAddinValues = (byte[])hardDisabledAddinsRegistryKey.GetValue(valueName);
          int filepathLengthInBytes;
          using (var reader = new BinaryReader(new MemoryStream(disabledAddinValues)))
          {
            // The first four bytes are skipped and the next four are read as the path length in
            // bytes. A value shorter than eight bytes throws, which ends the whole scan through
            // the catch below.
            reader.ReadInt32();
            filepathLengthInBytes = reader.ReadInt32();
            reader.Close();
          }

          // The path text starts at byte 12, so a value too short to hold the stated length is
          // skipped.
          if (disabledAddinValues.Length < 12 + filepathLengthInBytes)
            continue;

          // The last two bytes of the stated length are left out. For example, a length of 40
          // reads 38 bytes, or 19 UTF-16 characters. Matching ignores case.
          var filepathData = Encoding.Unicode.GetString(disabledAddinValues, 12, filepathLengthInBytes - 2);
          if (filepathData.ToLower().Contains(ZentaNorAddinDistinquishMark))
          {
            if (removeValue)
              hardDisabledAddinsRegistryKey.DeleteValue(valueName);
            else
              result = valueName;

            // Only the first matching value is deleted or returned per call.
            break;
          }
        }
      }
      catch (Exception e)
      {
        // Any failure is logged and null is returned, which callers read as not hard-disabled.
        exceptionLogger.Log(e);
      }
      finally
      {
        hardDisabledAddinsRegistryKey?.Close();
      }

      return result;
    }

    /// <summary>
    /// The lambda captures officeApplication, so the handler learns which application's key
    /// changed. The watcher is started before it is returned, and this class keeps no reference, so
    /// stopping and disposing it falls to the caller. A ManagementException is only traced and
    /// yields null; other exceptions propagate.
    /// </summary>
    private ManagementEventWatcher CreateEventWatcher(OfficeApplications officeApplication, string registryQueryString, Action<OfficeApplications> registryChangedEventHandler)
    {
      try
      {
        var eventWatcher = new ManagementEventWatcher(new WqlEventQuery(registryQueryString));
        eventWatcher.EventArrived += (sender, arg) =>
        {
          registryChangedEventHandler(officeApplication);
        };

        eventWatcher.Start();
        return eventWatcher;
      }
      catch(ManagementException e)
      {
        TracingHelper.WriteIfEnabled("Can't subscribe registry change events of application: {0} (Error Message: {1})", officeApplication.ToString(), e.Message);
      }

      return null;
    }

    /// <summary>
    /// Returns null when the value is absent, true only for the string "1", and false for any other
    /// string. For example, version 16 and Outlook read ZentaNor.Client.OutlookAddIn under
    /// Software\Policies\Microsoft\Office\16.0\Outlook\Resiliency\AddinList.
    /// </summary>
    public bool? CheckPolicyValueForApplication(OfficeApplications officeApp, int version)
    {
      bool? policyEnableAddinValue = null;

      var officeAppType = officeApp.ToString();
      var addInName = string.Format(AddinNameFormat, officeAppType);
      var addinPoliciesRegPath = string.Format(AddinPoliciesPath, version, officeAppType);

      var value = registryAdapter.GetValue<string>(RegistryHive.CurrentUser, addinPoliciesRegPath, addInName);
      if (value == null)
        return policyEnableAddinValue;
      if (value != PolicyEnableAddinValue)
        return false;

      return true;
    }

    public bool CheckHardDisabledAddinForApplication(OfficeApplications officeApp, int version)
    {
      var result = false;

      // The cast maps between the two enums by underlying number, so their members must share
      // values.
      if (GetHardDisabledAddinsValue(version, (OfficeApplicationType)officeApp) != null)
        result = true;

      return result;
    }

    public bool CheckSoftDisabledAddinForApplication(OfficeApplications officeApp)
    {
      var result = false;
      try
      {
        if (CheckSoftDisable((OfficeApplicationType)officeApp))
          result = true;

        return result;
      }
      catch (Exception e)
      {
        // Registry errors are logged and reported as not soft-disabled.
        exceptionLogger.Log(e);
        return false;
      }
    }

    public void EnableHardDisabledAddin(OfficeApplicationType officeApp)
    {
      foreach (var officeVersion in supportedOfficeVersions)
      {
        // This runs for every supported version. Each pass deletes at most one matching
        // DisabledItems value, and for Outlook it also puts the add-in into DoNotDisableAddinList.
        GetHardDisabledAddinsValue(officeVersion, officeApp, removeValue: true);
        if (officeApp == OfficeApplicationType.Outlook)
          AddAddinToDoNotDisableAddinListForOutlook(officeVersion);
      }
    }

    public void EnableSoftDisabledAddin(OfficeApplicationType officeApp)
    {
      // The method writes only when a non-3 value exists, so a missing LoadBehavior is not created
      // here.
      if (!CheckSoftDisable(officeApp))
        return;
      var path = GetSoftDisableRegPath(officeApp);
      registryAdapter.SetKeyValue(RegistryHive.CurrentUser, path, SoftDisabledAddinKey, SoftEnableAddinValue);
    }

    public ManagementEventWatcher CreateHardDisabledEventWatcher(OfficeApplications officeApp, int version, string userIdentity, Action<OfficeApplications> registryChangedEventHandler)
    {
      var officeHardDisabledAddinsRegPath = string.Format(HardDisabledAddinsPath, version, officeApp);
      // The DisabledItems key the watcher targets is created first when absent. If that fails, no
      // watcher is made.
      if (!registryAdapter.CreateSubKeyIfNotExists(RegistryHive.CurrentUser, officeHardDisabledAddinsRegPath))
        return null;
      // userIdentity fills the first segment under HKEY_USERS. Backslashes are doubled because WQL
      // string literals escape them.
      var queryString = string.Format(QueryHardDisabledAddinsFormat, userIdentity, version, officeApp);

      return CreateEventWatcher(officeApp, queryString, registryChangedEventHandler);
    }

    public ManagementEventWatcher CreateSoftDisabledEventWatcher(OfficeApplications officeApp, string userIdentity, Action<OfficeApplications> registryChangedEventHandler)
    {
      // Visio uses its own query so that it matches the Visio path. Both queries watch only the
      // LoadBehavior value.
      var queryFormat = officeApp == OfficeApplications.Visio ? QueryVisioSoftDisabledAddinFormat : QuerySoftDisabledAddinsFormat;
      var queryString = string.Format(
        queryFormat,
        userIdentity,
        officeApp,
        string.Format(AddinNameFormat, officeApp));

      return CreateEventWatcher(officeApp, queryString, registryChangedEventHandler);
    }

    public ManagementEventWatcher CreateDisabledByPoliciesEventWatcher(OfficeApplications officeApp, int version, string userIdentity, Action<OfficeApplications> registryChangedEventHandler)
    {
      // RegistryTreeChangeEvent watches the whole policy subtree of the application and version,
      // so any change beneath it fires the handler.
      var queryString = string.Format(QueryPoliciesFormat, userIdentity, version, officeApp);

      return CreateEventWatcher(officeApp, queryString, registryChangedEventHandler);
    }
  }
}
