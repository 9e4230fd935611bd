/*
 * Carries the outcome of a login to COM clients as an immutable event payload. The constructor
 * copies every value once, the private setters keep them fixed afterwards, and ToString gives a
 * log line with both tokens masked.
 */
using System;
using System.Runtime.InteropServices;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.COM.Models
{
    [Serializable]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [ComDefaultInterface(typeof(ILoginEventArg))]
    [Guid("FB27F112-4E80-463D-B362-1702E1B5D061")]
    [ProgId("ZentaNor.LoginEventArg")]
    public class LoginEventArg : ILoginEventArg
    {
        public LoginEventArg(ExtensibilityResult result,
            string loginId,
            string userName,
            string refreshToken,
            string accessToken,
            DateTime expirationDate)
        {
            // The enum is stored as its underlying int so COM callers get a plain integer, and
            // ToString casts it back to print the member name.
            Result = (int) result;
            LoginId = loginId;
            UserName = userName;
            RefreshToken = refreshToken;
            AccessToken = accessToken;
            ExpirationDate = expirationDate;
        }

        public int Result { get; private set; }

        public string LoginId { get; private set; }

        public string UserName { get; private set; }

        public string RefreshToken { get; private set; }

        public string AccessToken { get; private set; }

        public DateTime ExpirationDate { get; private set; }

        public override string ToString()
        {
            // Tokens are printed as four asterisks, never their values; an int with no named
            // ExtensibilityResult member prints as its number.
            return
                $"{nameof(Result)}: {(ExtensibilityResult) Result}, {nameof(LoginId)}: {LoginId}, {nameof(UserName)} : {UserName}, {nameof(RefreshToken)}: ****, {nameof(AccessToken)}: ****, {nameof(ExpirationDate)} {ExpirationDate}";
        }
    }
}
