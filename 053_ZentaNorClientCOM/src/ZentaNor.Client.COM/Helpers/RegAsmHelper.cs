using System;
using System.Diagnostics;
using Microsoft.Win32;

namespace ZentaNor.Client.COM.Helpers
{
    /// <summary>
    /// Called from the <c>ComRegisterFunction</c>/<c>ComUnregisterFunction</c> of the COM classes when regasm registers them:
    /// the classes are served out of process by the client that registers them, so their CLSID gets a LocalServer32 key
    /// (the registering process) instead of InprocServer32.
    /// </summary>
    public static class RegAsmHelper
    {
        public static void RegasmRegisterLocalServer(Type t)
        {
            using (var classKey = Registry.ClassesRoot.OpenSubKey(@"CLSID\" + t.GUID.ToString("B"), true))
            {
                if (classKey == null)
                {
                    return;
                }

                classKey.DeleteSubKeyTree("InprocServer32", false);

                using (var localServerKey = classKey.CreateSubKey("LocalServer32"))
                {
                    localServerKey.SetValue(string.Empty, Process.GetCurrentProcess().MainModule.FileName, RegistryValueKind.String);
                }
            }
        }

        public static void RegasmUnregisterLocalServer(Type t)
        {
            Registry.ClassesRoot.DeleteSubKeyTree(@"CLSID\" + t.GUID.ToString("B"), false);
        }
    }
}
