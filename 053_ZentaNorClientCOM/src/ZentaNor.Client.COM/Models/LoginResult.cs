/*
 * Holds the result of a login operation for COM callers and is built empty, then filled later.
 * InitializeResult writes the outcome, identity, both tokens and expiry in one step, then switches
 * on the ready state inherited from BaseOperationResult. ToString reports readiness and the
 * values, with the tokens masked.
 */
using System;
using System.Runtime.InteropServices;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.COM.Models
{
    [Serializable]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [ComDefaultInterface(typeof(ILoginResult))]
    [Guid("A4E160F0-4D0F-44F7-B348-63FDFDE02765")]
    [ProgId("ZentaNor.LoginResult")]
    public class LoginResult : BaseOperationResult, ILoginResult
    {
        /// <summary>
        /// Gets the login id.
        /// </summary>
        public string LoginId { get; private set; }

        /// <summary>
        /// Gets the user name.
        /// </summary>
        public string UserName { get; private set; }

        /// <summary>
        /// Gets the refresh token.
        /// </summary>
        public string RefreshToken { get; private set; }

        /// <summary>
        /// Gets the access token.
        /// </summary>
        public string AccessToken { get; private set; }

        /// <summary>
        /// Gets the expiration date.
        /// </summary>
        public DateTime ExpirationDate { get; private set; }

        public void InitializeResult(ExtensibilityResult result,
            string loginId,
            string userName,
            string refreshToken,
            string accessToken,
            DateTime expirationDate)
        {
            // Converted to int for the inherited Result property; ToString converts it back to the
            // enum name.
            Result = (int) result;
            LoginId = loginId;
            UserName = userName;
            RefreshToken = refreshToken;
            AccessToken = accessToken;
            ExpirationDate = expirationDate;

            // The ready state is set only as the last step, after every property holds its new
            // value.
            SetResultReadyState();
        }

        public override string ToString()
        {
            return
                $"{nameof(ResultReady)}: {ResultReady}, {nameof(Result)}: {(ExtensibilityResult) Result}, {nameof(LoginId)}: {LoginId}, " +
                $"{nameof(UserName)} : {UserName}, {nameof(RefreshToken)}: {TokensLogRepresentation}, {nameof(AccessToken)}: " +
                $"{TokensLogRepresentation}, {nameof(ExpirationDate)} {ExpirationDate}";
        }

        /// <summary>
        /// Shared mask for both token fields in ToString, so the log line carries four asterisks
        /// instead of either token.
        /// </summary>
        private string TokensLogRepresentation
        {
            get { return "****"; }
        }
    }
}
