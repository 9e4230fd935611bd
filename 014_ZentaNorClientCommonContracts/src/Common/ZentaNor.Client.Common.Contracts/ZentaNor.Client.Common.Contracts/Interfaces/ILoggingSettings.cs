/*
 * Extends the base settings with the name of the log folder.
 */
namespace ZentaNor.Client.Common.Contracts.Interfaces;

public interface ILoggingSettings : IBaseSettings
{
    string LogFolderName { get; set; }
}
