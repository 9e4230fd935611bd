/*
 * Email save choices. None is 0 and the default value.
 */
namespace ZentaNor.Client.Common.Contracts.Enums
{
    public enum EmailSelectedSaveTypes
    {
        None,
        Msg,
        AttachmentsAndText,
        Attachments
    }
}
