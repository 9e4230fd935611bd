/*
 * Carries one flag telling COM event sinks whether the client is now in offline mode. The
 * constructor stores the value once.
 */
using System;
using System.Runtime.InteropServices;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.COM.Models
{
    [Guid("da2d7250-6871-4ee4-bc80-5363054c5a98")]
    [ProgId("ZentaNor.ConnectionModeChangedEventArg")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IConnectionModeChangedEventArg))]
    [ComVisible(true)]
    [Serializable]
    public class ConnectionModeChangedEventArg : IConnectionModeChangedEventArg
    {
        public ConnectionModeChangedEventArg(
            bool isInOfflineMode)
        {
            IsInOfflineMode = isInOfflineMode;
        }

        public bool IsInOfflineMode
        {
            // The private setter means .NET code outside the class cannot change the flag after
            // construction.
            get; private set;
        }
    }
}
