/*
 * Names the standard profile attributes, such as name, path, versions, dates, email senders and
 * recipients, and creator.
 */
namespace ZentaNor.Client.Common.Contracts.Models
{
    public enum StandartProfileAttributeType
    {
        Name,
        Path,
        Versions,
        OfficialVersion,
        ModifiedDate,
        DocId,
        DocumentType,
        ImportedBy,
        EmailFrom,
        EmailTo,
        CreatedBy,
        Id,
        LastModifiedDate,
        Version,
        VersionType
    }
}
