/*
 * Title, message and the user's save-changes choice for a document close prompt.
 */
namespace ZentaNor.Client.Common.Models
{
    public class DocumentCloseConfirmationModel
    {
        public string Title { get; set; }

        public string Message { get; set; }

        public bool SaveChanges { get; set; }
    }
}
