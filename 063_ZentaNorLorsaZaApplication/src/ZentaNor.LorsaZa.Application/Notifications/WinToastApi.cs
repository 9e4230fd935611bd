/*
 * Defines a pair of key and value strings, marshalled as wide-character pointers, for notification
 * user input passed to native code.
 */
using System;
using System.Runtime.InteropServices;

namespace ZentaNor.LorsaZa.Application.Notifications
{
    [Serializable]
    public struct NOTIFICATION_USER_INPUT_DATA
    {
        [MarshalAs(UnmanagedType.LPWStr)]
        public string Key;

        [MarshalAs(UnmanagedType.LPWStr)]
        public string Value;
    }
}
