using System;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.Security.Principal;
using System.Text.RegularExpressions;

namespace ZentaNor.LDService.Common.Helpers
{
    public static class ActiveDirectoryHelper
    {
        /// <summary>
        /// User part: 1 to 104 characters, excluding the listed special characters such as
        /// backslash, colon, comma and asterisk.
        /// </summary>
        private static readonly Regex userRegexString = new Regex(@"^[^\\/\""[\]:;|=,*?<>+]{1,104}$", RegexOptions.Compiled);
        /// <summary>
        /// Must start and end with a word character, so a single-character domain such as "a" fails
        /// while "ab" passes.
        /// </summary>
        private static readonly Regex domainRegexString = new Regex(@"^[\w][\w-.]*[\w]$", RegexOptions.Compiled);

        /// <summary>
        /// Order matters: machine accounts are tried before domain accounts.
        /// </summary>
        private static readonly ContextType[] contextTypesToCheck =
        {
            ContextType.Machine,
            ContextType.Domain
        };

        /// <summary>
        /// Returns false, leaving the name null, for a null SID, an empty translation or any
        /// exception; logException may be null.
        /// </summary>
        public static bool TryGetDownLevelLogonName(byte[] sidBinaryForm, out string downLevelLogonName, Action<Exception> logException)
        {
            downLevelLogonName = null;
            if (sidBinaryForm == null)
            {
                return false;
            }

            try
            {
                // The binary SID is read from offset 0 of the array.
                var downLevelLogonNameWithDomain = new SecurityIdentifier(sidBinaryForm, 0)
                                       .Translate(typeof(NTAccount)) as NTAccount;

                if (string.IsNullOrEmpty(downLevelLogonNameWithDomain?.Value))
                {
                    return false;
                }

                downLevelLogonName = downLevelLogonNameWithDomain.Value;

                return true;
            }
            catch (Exception e)
            {
                logException?.Invoke(e);
            }

            return false;
        }

        /// <summary>
        /// Connection to AD might fail, but in most scenarios user's display name isn't required, so we don't want to break anything.
        /// </summary>
        /// <returns>Display name if found, otherwise the user name without its domain</returns>
        public static string GetUserDisplayNameSafe(string userName)
        {
            // An exception in either context is ignored and the next context is tried.
            foreach (var contextType in contextTypesToCheck)
            {
                try
                {
                    using (var ctx = new PrincipalContext(contextType))
                    {
                        var up = UserPrincipal.FindByIdentity(ctx, userName);
                        if (!string.IsNullOrWhiteSpace(up?.DisplayName))
                        {
                            return up.DisplayName;
                        }
                    }
                }
                // ReSharper disable once EmptyGeneralCatchClause
                catch
                {
                }
            }

            // Strips only the first domain part: "CORP\jdoe" gives "jdoe", "a\b\c" gives "b\c",
            // and a name without a backslash comes back whole.
            return userName.Split(new[] { '\\' }, 2).Last();
        }

        public static bool IsValidCredentials(string userName, string password, Action<Exception> logException)
        {
            foreach (var contextType in contextTypesToCheck)
            {
                try
                {
                    using (var ctx = new PrincipalContext(contextType))
                    {
                        // True as soon as either context accepts the pair; a context that throws
                        // is logged and skipped.
                        if (ctx.ValidateCredentials(userName, password))
                        {
                            return true;
                        }
                    }
                }
                catch (Exception e)
                {
                    logException?.Invoke(e);
                }
            }

            return false;
        }

        public static bool CheckUserAndDomain(string userAndDomain)
        {
            if (string.IsNullOrWhiteSpace(userAndDomain))
            {
                return false;
            }

            var splittedValue = userAndDomain.Split('\\');

            // "a\b\c" splits into three parts and is rejected.
            if (splittedValue.Length > 2)
            {
                return false;
            }

            if (splittedValue.Length == 1)
            {
                return CheckUserName(splittedValue.First());
            }

            if (splittedValue.Length == 2)
            {
                var domain = splittedValue.First();
                var userName = splittedValue.Last();
                // A domain of "." is accepted as is; otherwise both parts must match their
                // patterns. For example, ".\svc" passes.
                return (domain == "." || CheckDomain(domain)) && CheckUserName(userName);
            }

            return false;
        }

        private static bool CheckUserName(string userName)
        {
            return userRegexString.IsMatch(userName);
        }

        private static bool CheckDomain(string domain)
        {
            return domainRegexString.IsMatch(domain);
        }
    }
}
