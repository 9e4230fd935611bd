/*
 * Asks the Windows shell for a type name from a path and a file or directory attribute, with the
 * result written into a marshalled SHFILEINFO passed by ref. When the shell returns nothing or
 * cannot be called, the upper-cased extension is used instead.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.Presentation.Tools
{
    /// <summary>
    /// The type description Windows shows for a file (for example "Microsoft Word Document"), looked up by its name
    /// only: the file need not exist.
    /// </summary>
    public static class FileSystemInfoProvider
    {
        private const uint FILE_ATTRIBUTE_NORMAL = 0x80;
        private const uint FILE_ATTRIBUTE_DIRECTORY = 0x10;
        private const uint SHGFI_TYPENAME = 0x400;
        private const uint SHGFI_USEFILEATTRIBUTES = 0x10;

        public static string GetTypeDescription(string fileName, bool isDirectory = false)
        {
            var info = new SHFILEINFO();
            try
            {
                // A null name is sent as an empty string. The size argument tells the shell how
                // large the struct it may fill is.
                var result = SHGetFileInfo(fileName ?? string.Empty, isDirectory ? FILE_ATTRIBUTE_DIRECTORY : FILE_ATTRIBUTE_NORMAL, ref info,
                    (uint)Marshal.SizeOf(info), SHGFI_TYPENAME | SHGFI_USEFILEATTRIBUTES);
                // A zero return or an empty type name falls through to the extension fallback
                // below.
                if (result != IntPtr.Zero && !string.IsNullOrEmpty(info.szTypeName))
                {
                    return info.szTypeName;
                }
            }
            catch (DllNotFoundException)
            {
                // no Windows shell: fall back to the extension
            }
            catch (EntryPointNotFoundException)
            {
            }

            // For example, "report.docx" gives "DOCX", while a name without an extension, or null,
            // gives an empty string.
            var extension = Path.GetExtension(fileName ?? string.Empty).TrimStart('.');
            return string.IsNullOrEmpty(extension) ? string.Empty : extension.ToUpperInvariant();
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SHFILEINFO
        {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;

            /// <summary>
            /// These fixed lengths set the size that Marshal.SizeOf reports to the shell, so they
            /// must match the native layout.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, uint uFlags);
    }
}
