/*
 * Show or hide a document status, fixed at 0 and 1.
 */
namespace ZentaNor.Client.Common.Models.Messages
{
    public enum DocumentStatusAction
    { 
        Show = 0,
        Hide = 1
    }
}
