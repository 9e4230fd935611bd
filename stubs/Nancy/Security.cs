// Stand-in for Nancy: the user of a request, the module checks RequiresAuthentication/RequiresClaims,
// the anti-forgery token (a random token in the NCSRF cookie that a form posts back), and in-process sessions.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

namespace Nancy.Security
{
    public interface IUserIdentity
    {
        string UserName { get; }

        IEnumerable<string> Claims { get; }
    }

    public class CsrfValidationException : Exception
    {
        public CsrfValidationException(string message)
            : base(message)
        {
        }
    }

    public static class ModuleSecurity
    {
        public static void RequiresAuthentication(this NancyModule module) =>
            module.Before.AddItemToEndOfPipeline(context => IsAuthenticated(context.CurrentUser) ? null : new Response { StatusCode = HttpStatusCode.Unauthorized });

        public static void RequiresClaims(this NancyModule module, params string[] requiredClaims) =>
            module.Before.AddItemToEndOfPipeline(context =>
            {
                if (!IsAuthenticated(context.CurrentUser))
                    return new Response { StatusCode = HttpStatusCode.Unauthorized };
                var claims = context.CurrentUser.Claims ?? Enumerable.Empty<string>();
                return requiredClaims.All(claims.Contains) ? null : new Response { StatusCode = HttpStatusCode.Forbidden };
            });

        /// <summary>Throws unless the request posts back (form field or X-CSRF-Token header) the token of its NCSRF cookie.</summary>
        public static void ValidateCsrfToken(this NancyModule module)
        {
            var request = module.Request;
            if (request.Method == "GET" || request.Method == "HEAD")
                return;

            if (!request.Cookies.TryGetValue(Csrf.Key, out var expected) || string.IsNullOrEmpty(expected))
                throw new CsrfValidationException("The anti-forgery cookie is missing.");
            var posted = (string)request.Form[Csrf.Key] ?? request.Headers["X-CSRF-Token"].FirstOrDefault();
            if (string.IsNullOrEmpty(posted))
                throw new CsrfValidationException("The anti-forgery token was not posted.");
            if (!string.Equals(posted, expected, StringComparison.Ordinal))
                throw new CsrfValidationException("The anti-forgery token does not match.");
        }

        private static bool IsAuthenticated(IUserIdentity user) => user != null && !string.IsNullOrWhiteSpace(user.UserName);
    }

    internal static class Csrf
    {
        public const string Key = "NCSRF";

        /// <summary>Puts the request's token into the context; returns the Set-Cookie value when the token is new.</summary>
        public static string Load(NancyContext context)
        {
            if (context.Request.Cookies.TryGetValue(Key, out var token) && !string.IsNullOrEmpty(token))
            {
                context.Items[Key] = token;
                return null;
            }

            context.Items[Key] = token = NewToken();
            return $"{Key}={token}; path=/; HttpOnly";
        }

        public static string Token(NancyContext context) => context.Items.TryGetValue(Key, out var token) ? (string)token : null;

        /// <summary>
        /// The token is only 32 random bytes encoded for a cookie and compared as a plain string,
        /// whereas Nancy's anti-forgery token also carries a creation time and an HMAC that
        /// validation checks.
        /// </summary>
        internal static string NewToken()
        {
            var bytes = new byte[32];
            using (var random = RandomNumberGenerator.Create())
                random.GetBytes(bytes);
            return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }
    }
}

namespace Nancy.Session
{
    /// <summary>Sessions kept in this process, found by the _nsid cookie; a session unused for 20 minutes is dropped.</summary>
    internal static class InProcSessions
    {
        private const string CookieName = "_nsid";
        private static readonly TimeSpan Timeout = TimeSpan.FromMinutes(20);
        private static readonly ConcurrentDictionary<string, Store> Sessions = new ConcurrentDictionary<string, Store>();

        /// <summary>Gives the request its session; returns the Set-Cookie value when the session is new.</summary>
        public static string Load(NancyContext context)
        {
            var now = DateTime.UtcNow;
            if (context.Request.Cookies.TryGetValue(CookieName, out var id) && Sessions.TryGetValue(id, out var store) && now - store.LastUsed < Timeout)
            {
                store.LastUsed = now;
                context.Request.Session = store;
                return null;
            }

            foreach (var expired in Sessions.Where(pair => now - pair.Value.LastUsed >= Timeout).Select(pair => pair.Key).ToList())
                Sessions.TryRemove(expired, out _);

            id = Security.Csrf.NewToken();
            Sessions[id] = store = new Store { LastUsed = now };
            context.Request.Session = store;
            return $"{CookieName}={id}; path=/; HttpOnly";
        }

        private sealed class Store : ISession
        {
            private readonly ConcurrentDictionary<string, object> values = new ConcurrentDictionary<string, object>();

            public DateTime LastUsed { get; set; }

            public object this[string key]
            {
                get => values.TryGetValue(key, out var value) ? value : null;
                set => values[key] = value;
            }

            public void Delete(string key) => values.TryRemove(key, out _);
        }
    }
}
