using System;

namespace ZentaNor.Rest.Contracts.Enums.V2
{
    [Flags]
    public enum DlpRules
    {
        DeliverSecureLink = (1 << 0),
        DownloadDocument = (1 << 1),
        CopyDocument = (1 << 2),
        MoveDocument = (1 << 3),
        PrintDocument = (1 << 4),
        NdSync = (1 << 5),
        Echoing = (1 << 6),
        ModifyAccess = (1 << 7),
        CollaborationSpaces = (1 << 8),
        OfficeOnline = (1 << 9),
        AttachDocument = (1 << 10),
        DocumentVersionDownload = DownloadDocument,
        EchoDocument = Echoing,
        AllowCached = 2048,
        NoDownload = 4096,
        NoEcho = 8192,
        Link = DeliverSecureLink,
        Download = DownloadDocument,
        Copy = CopyDocument,
        Move = MoveDocument,
        Print = PrintDocument,
        AvvEdit = ModifyAccess,
        ShoInCollab = CollaborationSpaces,
        O365 = OfficeOnline,
        Attach = AttachDocument,
        MicrosoftOfficeDocumentWriteAuthorization = (1 << 14),
    }
}
