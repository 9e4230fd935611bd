namespace ZentaNor.Client.Common.Infrastructure
{
    using System;
    using System.Runtime.InteropServices;
    using System.Text;

    /// <summary>
    /// The Windows shell functions that <see cref="ProcessesHelper"/> calls.
    /// </summary>
    internal static class NativeMethods
    {
        [Flags]
        public enum AssocF : uint
        {
            AssocfNone = 0
        }

        public enum AssocStr
        {
            AssocstrExecutable = 2
        }

        [DllImport("Shlwapi.dll", CharSet = CharSet.Unicode)]
        public static extern uint AssocQueryString(AssocF flags, AssocStr str, string pszAssoc, string pszExtra, [Out] StringBuilder pszOut, ref uint pcchOut);
    }
}
