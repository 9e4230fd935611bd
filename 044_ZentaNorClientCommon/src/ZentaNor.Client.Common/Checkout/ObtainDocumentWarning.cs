/*
 * Warnings when obtaining a document; None is 0, and AlreadyOpened and AlreadyOpen are separate
 * values.
 */
namespace ZentaNor.Client.Common.Models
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
        AlreadyOpen,
        OpenedReadOnly
    }
}
