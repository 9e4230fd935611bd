using ZentaNor.Client.Common.Contracts.Interfaces;

namespace ZentaNor.Client.AddIn.Dal
{
    /// <summary>
    /// The add-in's access to the offline mode that the client host keeps (the host's IOfflineModeManager, through its service).
    /// </summary>
    public interface IOfflineModeAdapter : IOfflineModeManager
    {
    }
}
