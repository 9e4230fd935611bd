/*
 * Carries only a file path, held as a public field rather than a property.
 */
namespace ZentaNor.Client.Common.Contracts.Models.Messages
{
    public class CreateUnprotectedDbVersionMessage
    {
        public string FilePath;
    }
}
