/*
 * Kinds of profile attribute values; Text, being zero, is the default.
 */
namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Models.Enums
{
    public enum ProfileAttributeType
    {
        Text,
        Numeric,
        Date,
        Bool
    }
}
