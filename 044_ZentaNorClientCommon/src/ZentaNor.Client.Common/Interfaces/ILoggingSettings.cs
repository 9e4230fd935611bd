/*
 * Settings contract adding a read-write log folder name to IBaseSettings.
 */
namespace ZentaNor.Client.Common.Interfaces
{
    public interface ILoggingSettings : IBaseSettings
    {
        string LogFolderName { get; set; }
    }
}
