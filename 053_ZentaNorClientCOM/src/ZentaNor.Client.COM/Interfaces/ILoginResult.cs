using System;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    /// <summary>
    /// Represents the result of a login operation.
    /// </summary>
    [Guid("1460B398-3595-4010-9E19-C9A147ACFC92")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ILoginResult
    {
        /// <summary>
        /// Gets a value indicating whether the result's content is available.
        /// </summary>
        /// <value>
        /// <c>true</c> if the result's content is available; otherwise, <c>false</c>.
        /// </value>
        [DispId(1)]
        bool ResultReady { get; }

        /// <summary>
        /// Gets the result.
        /// </summary>
        [DispId(2)]
        int Result { get; }

        /// <summary>
        /// Gets the login id.
        /// </summary>
        [DispId(3)]
        string LoginId { get; }

        /// <summary>
        /// Gets the user name.
        /// </summary>
        [DispId(4)]
        string UserName { get; }

        /// <summary>
        /// Gets the refresh token.
        /// </summary>
        [DispId(5)]
        string RefreshToken { get; }

        /// <summary>
        /// Gets the access token.
        /// </summary>
        [DispId(6)]
        string AccessToken { get; }
        
        /// <summary>
        /// Expiration date of the login information.
        /// </summary>
        [DispId(7)]
        DateTime ExpirationDate { get; }

        /// <summary>
        /// Initializes the result content when ResultReady is TRUE.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <param name="loginId">The login id.</param>
        /// <param name="userName">Name of the user.</param>
        /// <param name="refreshToken">The refresh token.</param>
        /// <param name="accessToken">The access token.</param>
        /// <param name="expirationDate">The expiration date.</param>
        [ComVisible(false)]
        void InitializeResult(ExtensibilityResult result, string loginId = null, string userName = null, string refreshToken = null, string accessToken = null, DateTime expirationDate = default);
    }
}
