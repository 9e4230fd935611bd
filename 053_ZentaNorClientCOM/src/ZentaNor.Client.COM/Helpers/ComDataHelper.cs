using System;
using System.Globalization;
using System.Reflection;

namespace ZentaNor.Client.COM.Helpers
{
    /// <summary>
    /// Reads the optional VARIANT arguments of the COM methods: a missing or empty value stands for "not given".
    /// </summary>
    public static class ComDataHelper
    {
        /// <summary>
        /// The document version a COM client passed; <see langword="null"/> (the latest version) when none was given.
        /// </summary>
        public static int? CheckVersion(object version)
        {
            if (IsEmpty(version) || string.IsNullOrWhiteSpace(Convert.ToString(version, CultureInfo.InvariantCulture)))
            {
                return null;
            }

            return Convert.ToInt32(version, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The handle of the COM client's window that a dialog is shown over; <see langword="null"/> when none was given.
        /// </summary>
        public static IntPtr? CheckParentWindowHandle(object parentWindowHandle)
        {
            if (IsEmpty(parentWindowHandle))
            {
                return null;
            }

            return parentWindowHandle is IntPtr handle ? handle : new IntPtr(Convert.ToInt64(parentWindowHandle, CultureInfo.InvariantCulture));
        }

        private static bool IsEmpty(object value)
        {
            return value == null || value is Missing || value is DBNull;
        }
    }
}
