/*
 * Contract for client-wide ndClick settings and actions: error messages, RenviDex availability,
 * session lock and login checks, the echo location and retention, MAPI use, extended file
 * attributes, loopback access and e-mail.
 */
using System;
using System.Collections.Generic;
using ZentaNor.NdClick.Contracts.Models;

namespace ZentaNor.NdClick.Contracts.Interfaces
{
    public interface INdClickFunctionality
    {
        void ShowErrorMessage(string errorMessage);

        string GetUserAgent();

        bool IsRenviDexAvailable();

        List<string> RenviDexExtensionList();

        bool IsSessionLocked();

        bool CheckNdClickLogin(string userGuid);

        bool TryLogin();

        bool SetEchoLocation(string path);

        bool Echoing();

        /// <summary>
        /// Echo cleanup reads this value as a number of days.
        /// </summary>
        int GetEchoRetention();

        string GetFileStorageLocation();

        bool GetUseMapi();

        string Version();

        bool SetEchoRetention(int days);

        bool SetUseMapi(bool useMapi);

        string GetImportedWebSitesInfo(bool shortForm, string extensionId);

        string GetStoredNdClickUserId();

        DateTime GetCreatedTime(string filePath);

        bool WriteExtendedAttributes(string filePath, string id, string version);

        /// <summary>
        /// Context initialization calls this first, before the local document lists load.
        /// </summary>
        void EnableLoopBackIfNeeded();

        object Email(List<EmailAttachment> documents, string addresses, string subject, string html, string plainText);
    }
}
