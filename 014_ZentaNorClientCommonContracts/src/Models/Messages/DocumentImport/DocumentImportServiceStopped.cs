/*
 * Empty message type with no data, so receivers can react only to its type.
 */
namespace ZentaNor.Client.Common.Contracts.Models.Messages.DocumentImport
{
    public class DocumentImportServiceStopped
    {
    }
}
