/*
 * Email attachment with no members beyond those of AttachmentBase.
 */
namespace ZentaNor.Rest.Contracts.Models.V2
{
	public class EmailAttachment : AttachmentBase
    {
    }
}
