/*
 * Keeps an access token and its optional expiry. The token lives in a SecureString created on
 * first use. The setter clears the old contents and appends the new characters. The getter copies
 * the secure contents into unmanaged memory, builds a managed string from it and zeroes and frees
 * that memory in the finally block.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;

namespace ZentaNor.SyncClient.Common.DAL.Models
{
    // ReSharper disable once ClassNeverInstantiated.Global
    public class AccessTokenInfo
    {
        /// <summary>
        /// Lazy keeps a SecureString from being created until the token is first read or set with a
        /// non-null value.
        /// </summary>
        private Lazy<SecureString> accessTokenSecureString =
            new Lazy<SecureString>(() => new SecureString());

        public DateTime? AccessTokenExpirationDate { get; set; }

        public string AccessToken
        {
            get
            {
                var tokenPointer = IntPtr.Zero;
                try
                {
                    // Reading a token that was never set creates an empty SecureString and returns
                    // an empty string.
                    tokenPointer = Marshal.SecureStringToGlobalAllocUnicode(accessTokenSecureString.Value);
                    return Marshal.PtrToStringUni(tokenPointer);
                }
                finally
                {
                    Marshal.ZeroFreeGlobalAllocUnicode(tokenPointer);
                }
            }
            set
            {
                // Clearing first makes a new value replace the old one instead of being appended
                // to it.
                if (accessTokenSecureString.IsValueCreated)
                {
                    accessTokenSecureString.Value.Clear();
                }

                // Assigning null only clears, so a later read returns an empty string; setting
                // "abc" appends 'a', 'b' and 'c' one by one.
                if (value != null)
                {
                    value.ToList().ForEach(i => accessTokenSecureString.Value.AppendChar(i));
                }
            }
        }
    }
}
