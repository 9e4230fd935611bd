/*
 * Abstract base holding the type, extension, name and description shared by document and email
 * attachments.
 */
using ZentaNor.Rest.Contracts.Enums.V2;

namespace ZentaNor.Rest.Contracts.Models.V2
{
	public abstract class AttachmentBase
    {
        public AttacmentType AttachmentType { get; set; }
        public string Ext { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }
}
