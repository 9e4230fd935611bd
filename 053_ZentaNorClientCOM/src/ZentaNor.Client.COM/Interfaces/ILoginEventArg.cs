using System;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    /// <summary>
    /// Login event arguments exposed as a COM object
    /// </summary>
    [Guid("6F44F750-9E43-4728-98B9-DDD5C910730E")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ILoginEventArg
    {
        /// <summary>
        /// Result of login operation.
        /// </summary>
        [DispId(1)]
        int Result { get; }

        /// <summary>
        /// Login id.
        /// </summary>
        [DispId(2)]
        string LoginId { get; }

        /// <summary>
        /// Login user name.
        /// </summary>
        [DispId(3)]
        string UserName { get; }

        /// <summary>
        /// Refresh token.
        /// </summary>
        [DispId(4)]
        string RefreshToken { get; }

        /// <summary>
        /// Access token.
        /// </summary>
        [DispId(5)]
        string AccessToken { get; }

        /// <summary>
        /// Expiration date of the login information.
        /// </summary>
        [DispId(6)]
        DateTime ExpirationDate { get; }
   }
}
