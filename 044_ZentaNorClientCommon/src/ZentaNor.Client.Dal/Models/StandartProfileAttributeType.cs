/*
 * Standard profile attribute kinds; Name is 0 and the default.
 */
namespace ZentaNor.Client.Dal.Models
{
    public enum StandartProfileAttributeType
    {
        Name,
        Versions,
        ModifiedDate,
        DocId,
        DocumentType
    }
}
