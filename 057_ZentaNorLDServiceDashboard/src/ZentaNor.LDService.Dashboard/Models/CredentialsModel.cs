/*
 * A stored credential bound to one host. It decides whether the UI should warn that the refresh
 * token is invalid or about to expire, and which tooltip to show.
 */
using System;
using ZentaNor.LDService.Common.Helpers;
using ZentaNor.LDService.Dashboard.Properties;

namespace ZentaNor.LDService.Dashboard.Models
{
    public class CredentialsModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string UserGuid { get; set; }
        public string UserDisplayName { get; set; }
        public DateTime RefreshTokenUpdatedUtc { get; set; }
        public bool IsInvalidRefreshToken { get; set; }
        public bool IsRemoved { get; set; }
        public int HostId { get; set; }

        public bool IsShowExpirationNotification()
        {
            // Removed credentials never warn. For the rest, either an invalid token or a token the
            // helper judges close to expiry triggers the warning.
            return !IsRemoved && (IsInvalidRefreshToken || CredentialExpirationNotificationHelper.IsAboutToExpire(RefreshTokenUpdatedUtc));
        }

        public string GetExpirationTooltip()
        {
            // Invalid takes precedence, so the about-to-expire text appears only while the token
            // is still flagged valid.
            if (IsInvalidRefreshToken) return Resources.CredentialsIsInvalidOrExpiredTitle;
            return Resources.CredentialsIsAboutToExpireTitle;
        }
    }
}
