/*
 * Validates and normalizes absolute paths. A path is rejected if any segment is a reserved device
 * name, if it is not rooted, or if any step throws, including on a null path. Otherwise
 * Path.GetFullPath resolves it, so "C:\a\..\b" becomes "C:\b".
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace ZentaNor.LDService.Common.Helpers
{
    public static class PathHelper
    {
        /// <summary>
        /// Matches device names with optional surrounding spaces and an optional extension: "CON",
        /// "con.txt" and "LPT9.log" match, while "CONSOLE" and a bare "COM" do not.
        /// </summary>
        private static readonly Regex reservedFileNames = new Regex(@"^\s*(CON|PRN|AUX|NUL|COM\d|LPT\d)\s*(\.|$)", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        public static bool TryGetRootedFullPath(string path, out string rootedFullPath)
        {
            rootedFullPath = null;
            try
            {
                if (path.Split(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }, System.StringSplitOptions.RemoveEmptyEntries).Any(x => IsMatchReservedFileNames(x)))
                {
                    return false;
                }

                if (!Path.IsPathRooted(path))
                {
                    return false;
                }

                rootedFullPath = Path.GetFullPath(path);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static bool IsMatchReservedFileNames(string fileName)
        {
            return reservedFileNames.IsMatch(fileName);
        }
    }
}
