/*
 * Settings contract storing navigation locations as strings for WEPP open and save, Outlook
 * attach, save and send-and-file, plus the workspaces cabinet and default workspaces view.
 */
using ZentaNor.Client.Common.Infrastructure;

namespace ZentaNor.Client.Common.Interfaces
{
    public interface INavigationSettings : IBaseSettings
    {
        string WEPPOpenNavigation { get; set; }

        string WEPPSaveNavigation { get; set; }

        string OutlookAttachNavigation { get; set; }

        string OutlookSaveNavigation { get; set; }

        string OutlookSendAndFileNavigation { get; set; }

        string WorkspacesNavigationCabinet { get; set; }

        WorkspacesViewTypes WorkspacesDefaultViewSetting { get; set; }
    }
}
