/*
 * Empty COM-visible logout event argument. Clients see it only through ILogoutEventArg, and its
 * fixed Guid and ProgId identify the class in COM registration.
 */
using System;
using System.Runtime.InteropServices;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.COM.Models
{
    [Serializable]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [ComDefaultInterface(typeof(ILogoutEventArg))]
    [Guid("9EC943C6-1E5F-4C8E-971F-731822CDC242")]
    [ProgId("ZentaNor.LogoutEventArg")]
    public class LogoutEventArg : ILogoutEventArg
    {
    }
}
