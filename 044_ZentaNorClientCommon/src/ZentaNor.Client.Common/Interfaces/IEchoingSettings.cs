/*
 * Settings contract adding echo retention, echoing folder path and root echo folder name to
 * IBaseSettings.
 */
namespace ZentaNor.Client.Common.Interfaces
{
    public interface IEchoingSettings : IBaseSettings
    {
        int EchoRetention { get; set; }
        string EchoingFolderPath { get; set; }
        string RootEchoFolderName { get; set; }
    }
}
