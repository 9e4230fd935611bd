/*
 * Mail attachment split into name and extension, keeping the source attachment object untyped.
 */
namespace ZentaNor.Client.Common.Models
{
    public class AttachmentModel
    {
        public string AttachmentNameWithoutExtension { get; set; }

        public string AttachmentExtension { get; set; }

        public object OriginalMailAttachmentObject { get; set; }
    }
}
