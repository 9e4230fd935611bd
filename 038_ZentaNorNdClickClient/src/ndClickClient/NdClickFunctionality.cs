/*
 * Provides the client's settings, login and environment operations on top of the Windows registry
 * and injected adapters. Settings are values under Software\VelveDex\ZentaNor. SetRegistryValue
 * always writes them in HKEY_CURRENT_USER, and GetRegistryValue reads them while turning any
 * failure into the type's default. The constructor subscribes to Windows session-switch events and
 * keeps sessionLocked current for IsSessionLocked. TryLogin serializes logins with a lock and a
 * bounded wait, CheckNdClickLogin uses it when no user id is stored, and Email runs the mail
 * client on its own STA thread and waits for it.
 */
using Microsoft.Win32;
using ZentaNor.Client.Common.Contracts.Infrastructure.ObtainDocument;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.NdClickClient.BusinessLogic.Infrastructure.ConcreteClasses;
using ZentaNor.Rest.Infrastructure.Interfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.NdClick.Contracts.Enums;
using ZentaNor.NdClick.Contracts.Infrastructure.Helpers;
using ZentaNor.NdClick.Contracts.Interfaces;
using ZentaNor.NdClick.Contracts.Models;

using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.NdClickClient.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZentaNor.NdClick.Contracts.Infrastructure.Exceptions;
using IOfflineModeManager = ZentaNor.Client.Common.Contracts.Interfaces.IOfflineModeManager;

namespace ZentaNor.NdClickClient
{
    public class NdClickFunctionality : INdClickFunctionality
    {
        private const string NdRegistryKey = @"Software\VelveDex\ZentaNor";
        private const string MicrosoftAdgeRegistryPath = @"SOFTWARE\Classes\Local Settings\Software\Microsoft\Windows\CurrentVersion\AppContainer\Storage\microsoft.microsoftedge_8wekyb3d8bbwe\MicrosoftEdge\ExperimentalFeatures";
        private const string AllowDchostLocalHostLoopBack = @"AllowBchostLocalhostLoopback";
        private const string AllowLocalHostLoopBack = @"AllowLocalhostLoopback";
        private const string RenviDexHandoffKey = "renviDexHandoff";
        private const string LockNdClickSessionOnWindowsLocking = "LockNdClickSessionOnWindowsLocking";

        private readonly IRegistryAdapter registryAdapter;
        private readonly IEchoingSettingsAdapter echoingSettingsAdapter;
        private readonly IUserAdapter userAdapter;
        private readonly IRequestLoginProvider loginProvider;
        private readonly INdClickLogger logger;
        private readonly IMessageProvider messageProvider;
        private readonly IClientData clientData;
        private readonly IEmailsCreator outLookEmailsCreator;
        private readonly IImportedWebSitesAdapter importedWebSitesAdapter;
        private readonly IOfflineModeManager offlineModeManager;
        /// <summary>
        /// Set only by the session-switch handler and read by IsSessionLocked; false until the
        /// first lock event.
        /// </summary>
        private bool sessionLocked;
        private bool loginResult;
        /// <summary>
        /// Guards TryLogin so only one login attempt runs at a time.
        /// </summary>
        private object loginLockObject = new object();
        /// <summary>
        /// Filled on first use by GetImportedWebSitesInfo and not reloaded afterwards.
        /// </summary>
        private List<ImportedWebSitesInfo> importedWebSitesList;

        public NdClickFunctionality(IRegistryAdapter registryAdapter, IUserAdapter userAdapter,
                                    IRequestLoginProvider loginProvider, IEchoingSettingsAdapter echoingSettingsAdapter,
                                    INdClickLogger logger, IMessageProvider messageProvider, IClientData clientData,
                                    IEmailsCreator outLookEmailsCreator,
                                    IImportedWebSitesAdapter importedWebSitesAdapter, IOfflineModeManager offlineModeManager)
        {
            this.registryAdapter = registryAdapter;
            this.userAdapter = userAdapter;
            this.loginProvider = loginProvider;
            this.echoingSettingsAdapter = echoingSettingsAdapter;
            this.messageProvider = messageProvider;
            this.clientData = clientData;
            this.logger = logger;
            this.outLookEmailsCreator = outLookEmailsCreator;
            this.importedWebSitesAdapter = importedWebSitesAdapter;
            this.offlineModeManager = offlineModeManager;
            // A console or remote disconnect always sets the flag; a workstation lock sets it only
            // when the lock policy is on, and the matching connect or unlock clears it. The policy
            // is read from the registry on each event, so changes apply without a restart. Other
            // reasons, such as logon, leave the flag as it is.
            SystemEvents.SessionSwitch += (s, args) =>
            {
                try
                {
                    if ((GetLockNdClickSessionOnWindowsLocking() && args.Reason.Equals(SessionSwitchReason.SessionLock)) ||
                        (args.Reason.Equals(SessionSwitchReason.ConsoleDisconnect) || args.Reason.Equals(SessionSwitchReason.RemoteDisconnect)))
                    {
                        // computer was locked     
                        logger.Debug("Session locked");
                        sessionLocked = true;
                    }
                    else if ((GetLockNdClickSessionOnWindowsLocking() && args.Reason.Equals(SessionSwitchReason.SessionUnlock)) ||
                             (args.Reason.Equals(SessionSwitchReason.ConsoleConnect) || args.Reason.Equals(SessionSwitchReason.RemoteConnect)))
                    {
                        // computer was unlocked       
                        logger.Debug("Session unlocked");
                        sessionLocked = false;
                    }
                }
                catch (Exception e)
                {
                    logger.Error(e, "Session switch error");
                    throw;
                }
            };
        }

        public string ShowLoginForm(bool tryObtainToken)
        {
            return string.Empty;
        }

        public void ShowErrorMessage(string errorMessage)
        {
            messageProvider.ShowError(errorMessage, false, true);
        }

        public string GetStoredAccessToken()
        {
            return string.Empty;
        }

        public string GetUserAgent()
        {
            return clientData.GetUserAgentString();
        }

        public bool IsRenviDexAvailable()
        {
            return true;
        }

        /// <summary>
        /// Reads the renviDexHandoff value as a comma-separated list and trims each entry: " pdf,
        /// docx " gives pdf and docx, while "a,,b" keeps an empty middle entry. A missing or empty
        /// value, or a read error, gives an empty list.
        /// </summary>
        public List<string> RenviDexExtensionList()
        {
            try
            {
                var renviDexHandoff = GetRegistryValue<string>(RegistryHive.CurrentUser, NdRegistryKey, RenviDexHandoffKey);
                if (!string.IsNullOrEmpty(renviDexHandoff))
                {
                    return renviDexHandoff.Split(',').Select(p => p.Trim()).ToList();
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "Failed to get renviDexHandOff registry key");
            }
            return new List<string>();
        }

        public bool IsSessionLocked()
        {
            return sessionLocked;
        }

        /// <summary>
        /// Returns true or throws; it never returns false. With no stored user id it fails at once
        /// in offline mode; otherwise it logs in once and reads the id again. The caller's guid
        /// must then match exactly, with case.
        /// </summary>
        public bool CheckNdClickLogin(string userGuid)
        {
            if (string.IsNullOrWhiteSpace(userGuid))
            {
                throw new UnauthorizedAccessException("A user guid must be provided");
            }

            var storedNdClickUserResult = GetStoredNdClickUserId();
            if (string.IsNullOrWhiteSpace(storedNdClickUserResult))
            {
                if (offlineModeManager.IsOfflineMode())
                {
                    throw new OfflineModeException();
                }

                // Login runs only when no id is stored; a stored id that differs from the guid is
                // rejected without a login attempt.
                if (!TryLogin())
                {
                    logger.Debug("Checking stored ndClick user. !LoginSync");
                    throw new UnauthorizedAccessException("The request's user cannot be verified");
                }

                var updatedUserResult = GetStoredNdClickUserId();
                if (string.IsNullOrWhiteSpace(updatedUserResult))
                {
                    logger.Debug("Checking stored ndClick user. !updatedUserResult.HasResult");
                    throw new UnauthorizedAccessException("The request's user cannot be verified");
                }

                storedNdClickUserResult = updatedUserResult;
            }

            if (string.Equals(userGuid, storedNdClickUserResult))
            {
                logger.Debug("Checking stored ndClick user. userGuid.Equals");
                return true;
            }

            throw new UnauthorizedAccessException("The request's user is not the stored user");
        }

        /// <summary>
        /// Starts the provider's login on a task and waits for completion through Waiter.For,
        /// passing 60000, a timeout message and 250. The result is false if the task has not
        /// completed, or if anything throws, including a faulted task whose Result rethrows.
        /// </summary>
        public bool TryLogin()
        {
            lock (loginLockObject)
            {
                loginResult = false;
                try
                {
                    var loginTask = new Task<bool>(() => loginProvider.TryLogin());
                    loginTask.Start();

                    Waiter.For(() => loginTask.IsCompleted, 60000, "Timeout exceeded.", 250);
                    if (loginTask.IsCompleted)
                    {
                        loginResult = loginTask.Result;
                    }
                    else
                    {
                        loginResult = false;
                    }
                }
                catch
                {
                    loginResult = false;
                }
            }
            return loginResult;
        }

        /// <summary>
        /// Only rooted paths are stored: C:\Echo is saved, while Echo returns false without
        /// writing.
        /// </summary>
        public bool SetEchoLocation(string path)
        {
            return Path.IsPathRooted(path) && SetRegistryValue<string, string>(NdRegistryKey, "EchoingFolderPath", path);
        }

        /// <summary>
        /// Echoing is on only when retention is positive and a folder path is set; retention 0
        /// turns it off whatever the path.
        /// </summary>
        public bool Echoing()
        {
            if (GetEchoRetention() > 0 && !string.IsNullOrEmpty(echoingSettingsAdapter.EchoingFolderPath))
            {
                return true;
            }
            return false;
        }

        public int GetEchoRetention()
        {
            return echoingSettingsAdapter.EchoRetention;
        }

        public int GetBackupEchoRetention()
        {
            return echoingSettingsAdapter.BackupRetention;
        }

        /// <summary>
        /// Returns the configured echo folder, or UserProfile\RenviDex Echo when none is set,
        /// creating the folder if missing. Any failure, such as an invalid or unreachable
        /// configured path, falls back to the default folder through CreateDirectory.
        /// </summary>
        public string GetFileStorageLocation()
        {
            try
            {
                var path = registryAdapter.GetValue(RegistryHive.CurrentUser, NdRegistryKey, "EchoingFolderPath", false);
                var defaultLocation = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "RenviDex Echo");

                if (string.IsNullOrEmpty(path))
                {
                    Directory.CreateDirectory(defaultLocation);
                    return defaultLocation;
                }

                Directory.CreateDirectory(path);
                return path;
            }
            catch
            {
                return CreateDirectory();
            }
        }

        /// <summary>
        /// TryParse leaves parseResult false on failure, so a missing value or text like yes counts
        /// as false, and True or true counts as true.
        /// </summary>
        public bool GetUseMapi()
        {
            try
            {
                var useMapi = bool.TryParse(GetRegistryValue<string>(RegistryHive.CurrentUser, NdRegistryKey, "useMapi"), out bool parseResult);
                return parseResult;
            }
            catch
            {
                return false;
            }
        }

        public string Version()
        {
            return Assembly.GetEntryAssembly().GetName().Version.ToString();
        }

        public bool SetEchoRetention(int days)
        {
            return SetRegistryValue<string, string>(NdRegistryKey, "EchoRetention", days.ToString());
        }

        public bool SetUseMapi(bool useMapi)
        {
            return SetRegistryValue<string, string>(NdRegistryKey, "useMapi", useMapi.ToString());
        }

        /// <summary>
        /// Returns JSON for the cached imported sites, or an empty string when there are none at
        /// all. With an extensionId, only that id is kept; with null or empty, entries whose Id
        /// differs from it are kept. A filter that matches nothing serializes as []. shortForm
        /// limits each entry to Id and ImportDate.
        /// </summary>
        public string GetImportedWebSitesInfo(bool shortForm, string extensionId)
        {
            var returnValue = string.Empty;
            if(importedWebSitesList == null)
            {
                importedWebSitesList = importedWebSitesAdapter.GetImportedWebSitesInfo().ToList();
            }

            if (!importedWebSitesList.Any())
            {
                return string.Empty;
            }

            if (shortForm)
            {
                returnValue = JsonConvert.SerializeObject(importedWebSitesList.Where(k => string.IsNullOrEmpty(extensionId) ? k.Id != extensionId : k.Id == extensionId).Select(k => new
                {
                    k.Id,
                    k.ImportDate
                }));
            }
            else
            {
                returnValue = JsonConvert.SerializeObject(importedWebSitesList.Where(k => string.IsNullOrEmpty(extensionId) ? k.Id != extensionId : k.Id == extensionId));
            }
            
            return returnValue;
        }

        /// <summary>
        /// Blocks on the adapter's task until the user id is available.
        /// </summary>
        public string GetStoredNdClickUserId()
        {
            return userAdapter.GetCurrentUserId().Result;
        }

        private string CreateDirectory()
        {
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "RenviDex Echo");
            Directory.CreateDirectory(path);

            return path;
        }

        public DateTime GetCreatedTime(string filePath)
        {
            return File.GetCreationTimeUtc(filePath);
        }

        public bool WriteExtendedAttributes(string filePath, string id, string version)
        {
            return true;
        }

        /// <summary>
        /// Runs once per user. If WasLaunched is not true, it is set, and the two Edge loopback
        /// values under MicrosoftAdgeRegistryPath are written as 1 in HKEY_CURRENT_USER.
        /// WasLaunched is written first and SetRegistryValue swallows errors, so the loopback
        /// values are attempted on one launch only.
        /// </summary>
        public void EnableLoopBackIfNeeded()
        {
            try
            {
                bool.TryParse(GetRegistryValue<string>(RegistryHive.CurrentUser, NdRegistryKey, "WasLaunched"), out bool wasLaunched);
                if (!wasLaunched)
                {
                    SetRegistryValue<bool, string>(NdRegistryKey, "WasLaunched", true);

                    SetRegistryValue<int, int?>(MicrosoftAdgeRegistryPath, AllowDchostLocalHostLoopBack, 1); // DWORD (32 bit)  value
                    SetRegistryValue<int, int?>(MicrosoftAdgeRegistryPath, AllowLocalHostLoopBack, 1); // DWORD (32 bit)  value
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "EnableLoopBack failed");
            }
        }

        /// <summary>
        /// Runs EmailThread on a dedicated single-threaded-apartment thread for the COM-based mail
        /// calls and blocks until it ends. The result starts as Emailed = false and is replaced by
        /// the thread's result.
        /// </summary>
        public object Email(List<EmailAttachment> documents, string addresses, string subject, string html, string plainText)
        {
            object emailed = new { Emailed = false };
            var thread = new Thread(() =>
            {
                emailed = EmailThread(documents, addresses, subject, html, plainText);
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // Join makes the thread's assignment to emailed visible here before it is returned.
            thread.Join();

            return emailed;
        }

        /// <summary>
        /// Uses Outlook with the HTML body when Outlook is present, otherwise simpleMapi with the
        /// plain-text body. A SendMail code of 0 counts as sent, 1 as not sent with no log entry,
        /// and anything larger as not sent with the code logged. Only COMException is caught.
        /// </summary>
        private object EmailThread(List<EmailAttachment> documents, string addresses, string subject, string html, string plainText)
        {
            object emailed;
            try
            {
                if (outLookEmailsCreator.CheckIfOutlookPresent())
                {
                    outLookEmailsCreator.CreateEmailWithHtmlBody(addresses, subject, html, documents);
                    emailed = new { Emailed = true };
                }
                else
                {
                    uint errCode = simpleMapi.SendMail(addresses, subject, plainText, documents);
                    if (errCode == 1)
                    {
                        emailed = new { Emailed = false };
                    }
                    else if (errCode > 1)
                    {
                        logger.Debug("Document Email call failed with the following exception - " + errCode.ToString());
                        emailed = new { Emailed = false };
                    }
                    else
                    {
                        emailed = new { Emailed = true };
                    }
                }
            }
            catch (COMException e)
            {
                logger.Error(e, "EmailThread Exception");
                emailed = new { Emailed = false };
            }

            return emailed;
        }

        /// <summary>
        /// Writes a value under HKEY_CURRENT_USER. If the key is missing, it is created by
        /// splitting the path into parent and leaf (Software\VelveDex\ZentaNor into
        /// Software\VelveDex and ZentaNor), and the value is added. Otherwise the current value is
        /// read as TP: non-empty means overwrite with SetKeyValue, and null or empty means add with
        /// CreateSubKey. If creating the key reports false, the second path runs. Any exception
        /// returns false.
        /// </summary>
        private bool SetRegistryValue<T, TP>(string registryPath, string registryKey, T value)
        {
            try
            {
                if (!registryAdapter.KeyExists(RegistryHive.CurrentUser, registryPath, false) &&
                    registryAdapter.CreateSubKey(RegistryHive.CurrentUser, Path.GetDirectoryName(registryPath), Path.GetFileName(registryPath), false))
                {
                    registryAdapter.CreateSubKey(RegistryHive.CurrentUser, registryPath, registryKey, value, false);
                    return true;
                }

                var oldValue = GetRegistryValue<TP>(RegistryHive.CurrentUser, registryPath, registryKey);
                if (oldValue != null && !string.IsNullOrEmpty(oldValue.ToString()))
                {
                    registryAdapter.SetKeyValue<T>(RegistryHive.CurrentUser, registryPath, registryKey, value, false, false, false);
                }
                else if (oldValue == null || string.IsNullOrEmpty(oldValue.ToString()))
                {
                    registryAdapter.CreateSubKey(RegistryHive.CurrentUser, registryPath, registryKey, value, false);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The adapter's value is passed through the TypeDescriptor converter for T. A missing key
        /// or any exception, including a failed conversion, gives default(T), which is null for
        /// string.
        /// </summary>
        private T GetRegistryValue<T>(RegistryHive registryHive, string registryPath, string registryKey)
        {
            try
            {
                if (registryAdapter.KeyExists(registryHive, registryPath, false))
                {
                    var converter = TypeDescriptor.GetConverter(typeof(T));
                    return converter != null ? (T)converter.ConvertFrom(registryAdapter.GetValue<T>(registryHive, registryPath, registryKey, false, false)) : default(T);
                }

                return default(T);
            }
            catch
            {
                return default(T);
            }
        }

        /// <summary>
        /// The machine-wide setting wins over the per-user one, and the default is true. For
        /// example, HKLM false with HKCU true gives false; HKLM missing with HKCU false gives
        /// false; both missing gives true.
        /// </summary>
        private bool GetLockNdClickSessionOnWindowsLocking()
        {
            var machineWideSwitch = ReadBooleanValue(RegistryHive.LocalMachine, NdRegistryKey, LockNdClickSessionOnWindowsLocking);

            return machineWideSwitch ?? ReadBooleanValue(RegistryHive.CurrentUser, NdRegistryKey, LockNdClickSessionOnWindowsLocking) ?? true;
        }

        /// <summary>
        /// Null when the value is missing, empty or not a boolean: yes gives null, and False gives
        /// false.
        /// </summary>
        private bool? ReadBooleanValue(RegistryHive registryHive, string registryPath, string registryKey)
        {
            var readValue = GetRegistryValue<string>(registryHive, registryPath, registryKey);

            if (string.IsNullOrEmpty(readValue) || !bool.TryParse(readValue, out var boolValue))
            {
                return null;
            }

            return boolValue;
        }
    }
}
