/*
 * Enumerates warnings raised while obtaining a document; DocumentLoked (8) and DocumentLocked (11)
 * are distinct values, so a check on one never matches the other.
 */
namespace ZentaNor.Client.Common.Contracts.Models.ObtainDocument
{
    public enum ObtainDocumentWarning
    {
        None,
        AlreadyOpened,
        Approved,
        Signed,
        Downloading,
        VersionCreationFailed,
        NotLastOrOfficialVersion,
        DoesNotExist,
        DocumentLoked,
        CreateAttachmentToVersionOfFileCopyForEdit,
        DocumentIsReadOnly,
        DocumentLocked,
        VersionObtainedIsNotTheMostActual,
        OriginalFileSavedHasBeenSent,
    }
}
