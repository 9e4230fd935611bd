/*
 * Turns a given object into its JSON string form.
 */
namespace ZentaNor.DocumentImport.Interfaces
{
    internal interface IEmailMetadataJsonSerializer
    {
        string GetJsonString(object jsonObject);
    }
}
