/*
 * Settings contract holding one flag for showing Outlook instruction tips.
 */
namespace ZentaNor.Client.Common.Interfaces
{
    public interface IInstructionTipsSettings : IBaseSettings
    {
        bool ShowOutlookInstructionTips { get; set; }
    }
}
