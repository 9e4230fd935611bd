/*
 * Maps the host of the latest successful REST call to a CSS icon class for its region. Host names
 * must match exactly, ignoring case.
 */
using System;

namespace ZentaNor.LDService.Dashboard.Models
{
    public static class LocationIconHelper
    {
        public static string GetRestLatestSuccessCallHostIconClass(string host)
        {
            // Several hosts share this icon class, so the class does not identify a single host.
            if (string.Equals(host, "vault.docservice.example", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(host, "preview.docservice.example", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(host, "ducot.docservice.example", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(host, "gov.docservice-gov.example", StringComparison.OrdinalIgnoreCase))
            {
                return "nd-icon-us";
            }

            if (string.Equals(host, "de.docservice.example", StringComparison.OrdinalIgnoreCase))
            {
                return "nd-icon-eu";
            }

            if (string.Equals(host, "eu.docservice.example", StringComparison.OrdinalIgnoreCase))
            {
                return "nd-icon-gb";
            }

            if (string.Equals(host, "au.docservice.example", StringComparison.OrdinalIgnoreCase))
            {
                return "nd-icon-au";
            }

            if (string.Equals(host, "can.docservice.example", StringComparison.OrdinalIgnoreCase))
            {
                return "nd-icon-canada";
            }

            // Any other host, or null, gives an empty string, so no icon class is added.
            return string.Empty;
        }
    }
}
