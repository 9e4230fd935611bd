/*
 * Holds the installer's state for the service setup and keeps it in step with the bootstrapper
 * engine, whose string variables back most properties instead of fields. The constructor reads
 * values left by a previous install from the 64-bit HKLM registry into those variables. It also
 * works out the default install directory and seeds the access list with the current user and the
 * service administrators group. Secrets go through an encryptor bound to the service account's
 * SID. Choose the account first, by setting IsLocalSystemServiceLogonUser or calling
 * SetServiceUserPassword, and only then assign ServiceConnectionString, because its setter
 * encrypts at once.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Principal;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Microsoft.Win32;
using ZentaNor.LDService.Common.Encryption;
using ZentaNor.LDService.Common.Helpers;
using ZentaNor.LDService.Common.Security;
using ZentaNor.LDService.InstallerUI.Properties;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models;

namespace ZentaNor.LDService.InstallerUI
{
    /// <summary>
    /// Passed by the bootstrapper application into the window view model, so both work on the same
    /// engine variables.
    /// </summary>
    public class Model
    {
        /// <summary>
        /// Targets the local default server with Windows integrated authentication and multiple
        /// active result sets enabled.
        /// </summary>
        public const string DefaultConnectionString =
            "Data Source=.;Initial Catalog=valsaLia;" +
            "Integrated Security=SSPI;MultipleActiveResultSets=True;App=valsaLia";

        public const string DashboardSettingsUriSegment = "settings";
        public const int DefaultDashboardPort = 9090;
        public const string LocalSystemNtAccountName = "NT AUTHORITY\\SYSTEM";
        /// <summary>
        /// Stored as the logon user, both in the registry and in the engine variable, when the
        /// service runs as local system; the constructor compares against it to restore that
        /// choice.
        /// </summary>
        private const string LocalSystemAccount = "LocalSystem";
        private const string ProductRegistryKey = "Software\\ZentaNor\\valsaLia";
        /// <summary>
        /// These value names double as engine variable names, so ServiceLogonUser is read from the
        /// registry and then read and written as the engine variable of the same name.
        /// </summary>
        private const string ServiceLogonUserRegistryName = "ServiceLogonUser";
        private const string ServiceDbConnectionStringRegistryName = "ServiceDbConnectionString";
        private const string WixBundleLog = "WixBundleLog";

        private string serviceConnectionString;
        private int serviceDashboardPort;
        private bool isLocalSystemServiceLogonUser;
        /// <summary>
        /// Null until SetServiceUserPassword runs; the Encryptor property dereferences it whenever
        /// the logon user is not local system.
        /// </summary>
        private Lazy<IEncryptor> customSystemEncryptor;

        /// <summary>
        /// Built only on first use and bound to the local system SID.
        /// </summary>
        private readonly Lazy<IEncryptor> localSystemEncryptor = new Lazy<IEncryptor>(() =>
            new Encryptor(new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null)));

        /// <summary>
        /// Identities to be granted access; AddEntryToAcl keeps their names unique.
        /// </summary>
        public ObservableCollection<ServiceUser> Acl { get; } = new ObservableCollection<ServiceUser>();

        public Model(BootstrapperApplication bootstrapper)
        {
            Bootstrapper = bootstrapper;
            // Null on a machine with no previous install; null never equals LocalSystemAccount, so
            // it falls to the else branch and ServiceLogonUser becomes null.
            var serviceLogonUser = GetRegistryValue(ServiceLogonUserRegistryName);
            if (string.Equals(serviceLogonUser, LocalSystemAccount))
            {
                // Goes through the property rather than the field, so LocalSystemAccount is also
                // written into the ServiceLogonUser engine variable.
                IsLocalSystemServiceLogonUser = true;
            }
            else
            {
                ServiceLogonUser = serviceLogonUser;
            }

            // Carries the already encrypted connection string of a previous install forward; the
            // plain serviceConnectionString field stays null.
            Engine.StringVariables["ServiceConnectionStringEncrypted"] = GetRegistryValue(ServiceDbConnectionStringRegistryName);
            InstallDirectory = GetInstallDirectory();

            // Both default entries receive the view and admin claims added by AddEntryToAcl.
            AddEntryToAcl(WindowsIdentity.GetCurrent().Name, IdentityTypes.User);
            AddEntryToAcl(PredefinedGroupNames.ServiceAdministratorsGroupName, IdentityTypes.Group);
        }

        public void AddEntryToAcl(string name, IdentityTypes identityType)
        {
            // string.Equals here is ordinal and case-sensitive, so "Admins" and "admins" would
            // both be added.
            if (!Acl.Any(item => item.Name.Equals(name)))
            {
                var serviceUser = new ServiceUser
                {
                    IdentityType = identityType,
                    Name = name,
                    ClaimsList = new UserClaimsList { "ViewClaim", "AdminClaim" }
                };
                Acl.Add(serviceUser);
            }
        }

        /// <summary>
        /// Precondition: unless the logon user is local system, SetServiceUserPassword must have
        /// run first, or customSystemEncryptor is null and this access throws
        /// NullReferenceException.
        /// </summary>
        public IEncryptor Encryptor => IsLocalSystemServiceLogonUser
            ? localSystemEncryptor.Value
            : customSystemEncryptor.Value;

        public BootstrapperApplication Bootstrapper { get; }
        public Command Command => Bootstrapper.Command;
        public Engine Engine => Bootstrapper.Engine;
        /// <summary>
        /// Exit code handed to Engine.Quit after the dispatcher loop ends.
        /// </summary>
        public int Result { get; set; }

        public Stream GetTermsOfUseStream()
        {
            // Resolved against the Model type's namespace plus the file name; returns null if the
            // assembly has no such resource.
            return Assembly.GetExecutingAssembly()
                .GetManifestResourceStream(typeof(Model), "ZentaNor Terms of Use.rtf");
        }

        public string InstallDirectory
        {
            get => GetStringVariable("InstallDirectory");
            set => Engine.StringVariables["InstallDirectory"] = value;
        }

        public bool IsLocalSystemServiceLogonUser
        {
            get => isLocalSystemServiceLogonUser;
            // Setting false leaves ServiceLogonUser unchanged, so a previous LocalSystemAccount
            // value stays until another user is assigned.
            set
            {
                isLocalSystemServiceLogonUser = value;
                if (value)
                {
                    ServiceLogonUser = LocalSystemAccount;
                }
            }
        }

        public string ServiceLogonUser
        {
            get => GetStringVariable(ServiceLogonUserRegistryName);
            set => Engine.StringVariables[ServiceLogonUserRegistryName] = value;
        }

        public SecureString ServiceLogonUserPassword
        {
            // Null until the engine holds this secure variable, which SetServiceUserPassword sets.
            get => Engine.SecureStringVariables.Contains("ServiceLogonUserPassword")
                ? Engine.SecureStringVariables["ServiceLogonUserPassword"]
                : null;
        }

        public string ServiceConnectionString
        {
            get => serviceConnectionString;
            // Encrypts with whatever Encryptor is current at this moment; switching the logon user
            // afterwards does not re-encrypt the stored value.
            set
            {
                serviceConnectionString = value;
                SetServiceConnectionStringEncrypted();
            }
        }

        public string ServiceConnectionStringEncrypted => GetStringVariable("ServiceConnectionStringEncrypted");

        public string StorageLocation { get; set; }

        public int ServiceDashboardPort
        {
            get => serviceDashboardPort;
            set
            {
                // Every port change recomputes all three dashboard engine variables.
                serviceDashboardPort = value;
                SetServiceDashboardUrl();
            }
        }
        public string ServiceDashboardUrlAcl => GetStringVariable("ServiceDashboardUrlAcl");
        public string ServiceDashboardUrl => GetStringVariable("ServiceDashboardUrl");
        public string WixBundleLogPath => GetStringVariable(WixBundleLog);

        /// <summary>
        /// Copies the secret into unmanaged memory, builds a managed string from it, and zeroes and
        /// frees the buffer in finally even if the conversion throws; the returned string itself
        /// stays in ordinary managed memory.
        /// </summary>
        public static string SecureStringToString(SecureString value)
        {
            if (value == null)
            {
                return null;
            }
            var valuePtr = IntPtr.Zero;
            try
            {
                valuePtr = Marshal.SecureStringToGlobalAllocUnicode(value);
                return Marshal.PtrToStringUni(valuePtr);
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(valuePtr);
            }
        }

        public void SetServiceUserPassword(SecureString securePassword)
        {
            // The account name is translated to a SID immediately, so an unresolvable name throws
            // IdentityNotMappedException here, before any password is stored; only the encryptor's
            // construction is deferred.
            var securityIdentifier = (SecurityIdentifier)new NTAccount(ServiceLogonUser).Translate(typeof(SecurityIdentifier));
            customSystemEncryptor = new Lazy<IEncryptor>(() =>
                new Encryptor(securityIdentifier));
            Engine.SecureStringVariables["ServiceLogonUserPassword"] = securePassword;
        }

        private void SetServiceDashboardUrl()
        {
            // All three values come from DashboardUriHelper; the port variable is parsed back out
            // of the local URI rather than formatted from the field.
            Engine.StringVariables["ServiceDashboardUrlAcl"] = DashboardUriHelper.GetDashboardUri(ServiceDashboardPort);
            Engine.StringVariables["ServiceDashboardUrl"] = DashboardUriHelper.GetDashboardLocalUri(ServiceDashboardPort);
            Engine.StringVariables["ServiceDashboardPort"] = DashboardUriHelper.GetDashboardPort(DashboardUriHelper.GetDashboardLocalUri(ServiceDashboardPort)).ToString();
        }

        private void SetServiceConnectionStringEncrypted()
        {
            var encrypted = Encryptor.Encrypt(ServiceConnectionString);
            Engine.StringVariables["ServiceConnectionStringEncrypted"] = encrypted;
        }

        private string GetStringVariable(string name)
        {
            // Yields null instead of throwing for variables the engine does not define.
            return Engine.StringVariables.Contains(name)
                ? Engine.StringVariables[name]
                : null;
        }

        private static string GetInstallDirectory()
        {
            var productName = Resources.ProductName;
            var version = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            // A 32-bit process on a 64-bit OS gets the 32-bit Program Files folder from
            // SpecialFolder.ProgramFiles, so ProgramW6432 is read to reach the native one. A file
            // version of 3.7.x.y gives the last segment "3.7".
            return Path.Combine(Environment.Is64BitOperatingSystem
                    ? Environment.Is64BitProcess
                        ? Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles)
                        : Environment.GetEnvironmentVariable("ProgramW6432")
                    : Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),
                "ZentaNor",
                productName,
                $"{version.ProductMajorPart}.{version.ProductMinorPart}");
        }

        /// <summary>
        /// Opens the 64-bit registry view even from a 32-bit process, so it finds values in the
        /// 64-bit view where a 32-bit process would otherwise be redirected.
        /// </summary>
        private static string GetRegistryValue(string name)
        {
            // support upgrading from the old registry location
            using (var key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            {

                var productRegistryKey = key.OpenSubKey(ProductRegistryKey);
                try
                {
                    // Consulted only when the primary key does not exist.
                    productRegistryKey = productRegistryKey ?? key.OpenSubKey(@"Software\VelveDex\ZentaNor\valsaLia");

                    // Null when neither key exists, or when the value is missing or not a string.
                    return productRegistryKey?.GetValue(name) as string;
                }
                finally
                {
                    // The using block disposes the base key; the subkey, whichever path opened it,
                    // is disposed here.
                    productRegistryKey?.Dispose();
                }
            }
        }
    }
}
