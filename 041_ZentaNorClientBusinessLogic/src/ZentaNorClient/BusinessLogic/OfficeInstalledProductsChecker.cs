/*
 * Finds which desktop Office applications are registered on the machine and reports, for each one,
 * its file version and whether its executable is 64-bit. For every entry of the application map it
 * opens the App Paths registry key, first under the current user and then under the local machine.
 * It reads the key's default value as the executable path. That path is read twice: once for
 * FileVersionInfo and once by parsing its PE header for the target machine type.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;

namespace ZentaNor.Client.BusinessLogic {
	public class OfficeInstalledProductsChecker : IOfficeInstalledProductsChecker {
        private const string ApplicationKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\{0}";
        private const string WordApplication = "winword.exe";
        private const string ExcelApplication = "excel.exe";
        private const string PowerPointApplication = "powerpnt.exe";
        private const string OutlookApplication = "outlook.exe";
        private const string VisioApplication = "visio.exe";

        private readonly IExceptionLogger exceptionLogger;
        /// <summary>
        /// Maps each reported application type to the executable name used in the App Paths key;
        /// adding an entry here adds that product to the scan.
        /// </summary>
        private readonly Dictionary<OfficeApplications, string> supportedApplications;

	    public OfficeInstalledProductsChecker(IExceptionLogger exceptionLogger) {
            this.exceptionLogger = exceptionLogger;
            supportedApplications = new Dictionary<OfficeApplications, string>
            {
                { OfficeApplications.Word, WordApplication },
                { OfficeApplications.Excel, ExcelApplication },
                { OfficeApplications.Outlook, OutlookApplication },
                { OfficeApplications.PowerPoint, PowerPointApplication },
                { OfficeApplications.Visio, VisioApplication }
            };
        }

        public List<OfficeApplicationInfo> GetInstalledMicrosoftOfficeProducts(bool publishExceptionsToSplunk = true) {
            var result = new List<OfficeApplicationInfo>();
            var currentUserHive = Registry.CurrentUser;
            var localMachineHive = Registry.LocalMachine;

	        // A registry or file failure for one product is caught inside the loop, so the
	        // remaining products are still checked.
	        foreach (var supportedProduct in supportedApplications) {
		        string appPath = string.Format(ApplicationKey, supportedProduct.Value);
		        try {
			        // The current-user key takes precedence; the local-machine key is opened only
			        // when no current-user key exists.
			        RegistryKey ndKey = currentUserHive.OpenSubKey(appPath, false);
			        if (ndKey != null)
			        {
				        // The key's unnamed default value holds the executable path. If it is
				        // missing, path is null, so GetVersion returns null and IsPe64Bit throws
				        // when opening the file. The catch below then logs the error, and the
				        // product is left out of the result.
				        var path = ndKey.GetValue(string.Empty)?.ToString();
				        result.Add(new OfficeApplicationInfo
				        {
					        ApplicationType = supportedProduct.Key,
					        VersionInfo = GetVersion(path, publishExceptionsToSplunk),
					        Is64Bit = IsPe64Bit(path)
				        });
			        }
			        else {
				        RegistryKey key = Registry.LocalMachine.OpenSubKey(appPath, false);
				        if (key != null) {
					        var path = key.GetValue(string.Empty)?.ToString();
					        result.Add(new OfficeApplicationInfo
					        {
						        ApplicationType = supportedProduct.Key,
						        VersionInfo = GetVersion(path, publishExceptionsToSplunk),
						        Is64Bit = IsPe64Bit(path)
					        });
                        }
                    }
                }
                catch (Exception e) {
                    exceptionLogger.Log(e, true);
                }
             }
             return result;
	    }

	    /// <summary>
	    /// Returns null when the path does not name an existing file or its version cannot be read;
	    /// read failures are logged with the caller's publish flag.
	    /// </summary>
	    private FileVersionInfo GetVersion(string path, bool publishExceptionsToSplunk) {
		    if (File.Exists(path)) {
			    try {
				    return FileVersionInfo.GetVersionInfo(path);
			    }
			    catch (Exception ex) {
				    exceptionLogger.Log(ex, publishExceptionsToSplunk);
			    }
		    }
		    return null;
	    }

	    /// <summary>
	    /// Returns true for AMD64 and IA64 and false for I386. Any other machine type yields null,
	    /// including the unknown value given for a file without the PE signature.
	    /// </summary>
	    private bool? IsPe64Bit(string pePath) {
		    var machineArhitecture = GetDllMachineType(pePath); 
		    switch (machineArhitecture) {
			    case MachineType.IMAGE_FILE_MACHINE_I386:
				    return false;
			    case MachineType.IMAGE_FILE_MACHINE_AMD64:
			    case MachineType.IMAGE_FILE_MACHINE_IA64:
				    return true;
		    }
		    return null;
	    }
	    /// <summary>
	    /// Reads the 32-bit offset stored at 0x3C of the DOS header, seeks there and reads a 4-byte
	    /// signature. When it matches the PE signature, the following 16-bit field is the machine
	    /// type. Throws for a missing file or one too short to hold these fields.
	    /// </summary>
	    private MachineType GetDllMachineType(string dllPath) {
		    using (var fs = new FileStream(dllPath, FileMode.Open, FileAccess.Read))
		    using (var br = new BinaryReader(fs)) {
			    fs.Seek(0x3c, SeekOrigin.Begin);
			    Int32 peOffset = br.ReadInt32();
			    fs.Seek(peOffset, SeekOrigin.Begin);
			    UInt32 peHead = br.ReadUInt32();
			    return peHead != 0x00004550 ? MachineType.IMAGE_FILE_MACHINE_UNKNOWN : (MachineType) br.ReadUInt16();
		    }
	    }

	    /// <summary>
	    /// Only I386, AMD64 and IA64 are acted on in IsPe64Bit; the other members only name values
	    /// that may be read from the header.
	    /// </summary>
	    enum MachineType : uint {
            IMAGE_FILE_MACHINE_UNKNOWN   = 0x0,      
            IMAGE_FILE_MACHINE_AM33      = 467,      
            IMAGE_FILE_MACHINE_AMD64     = 0x8664,   
            IMAGE_FILE_MACHINE_ARM       = 448,      
            IMAGE_FILE_MACHINE_EBC       = 0xEBC,    
            IMAGE_FILE_MACHINE_I386      = 0x14c,    
            IMAGE_FILE_MACHINE_IA64      = 0x200,    
            IMAGE_FILE_MACHINE_M32R      = 0x9041,   
            IMAGE_FILE_MACHINE_MIPS16    = 614,      
            IMAGE_FILE_MACHINE_MIPSFPU   = 870,      
            IMAGE_FILE_MACHINE_MIPSFPU16 = 1126,     
            IMAGE_FILE_MACHINE_POWERPC   = 0x1F0,    
            IMAGE_FILE_MACHINE_POWERPCFP = 0x1F1,    
            IMAGE_FILE_MACHINE_R4000     = 0x166,    
            IMAGE_FILE_MACHINE_SH3       = 0x1a2,    
            IMAGE_FILE_MACHINE_SH3DSP    = 0x1a3,    
            IMAGE_FILE_MACHINE_SH4       = 0x1a6,    
            IMAGE_FILE_MACHINE_SH5       = 0x1a8,    
            IMAGE_FILE_MACHINE_THUMB     = 450,      
            IMAGE_FILE_MACHINE_WCEMIPSV2 = 0x169,    
        }
	}
}
