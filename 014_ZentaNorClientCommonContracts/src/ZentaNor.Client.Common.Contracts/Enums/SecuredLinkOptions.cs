/*
 * Flag set of single bits from 1 to 64; for example, Notify | Send is 9.
 */
using System;

namespace ZentaNor.Client.Common.Contracts.Enums
{
    [Flags]
    public enum SecuredLinkOptions
    {
        None = 0,
        Notify = 1,
        AllowDownload = 2,
        AlwaysOfficial = 4,
        Send = 8,
        CreateWatermark = 16,
        ForceDocumentLink = 32,
        SendCopyToMe = 64
    }
}
