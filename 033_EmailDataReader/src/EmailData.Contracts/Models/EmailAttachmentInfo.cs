/*
 * Holds one attachment of an email, described only by its name.
 */
namespace ZentaNor.EmailData.Contracts.Models
{
    public class EmailAttachmentInfo
    {
        public string Name { get; set; }
    }
}
