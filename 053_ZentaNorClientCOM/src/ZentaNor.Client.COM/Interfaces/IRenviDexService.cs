using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    /// <summary>
    /// Interface that represents a helper class to show save and open dialogs.
    /// </summary>
    [
        ComVisible(true),
        Guid("4D61A57C-505B-4674-8781-FDF7B4E874DF"),
        InterfaceType(ComInterfaceType.InterfaceIsIDispatch)
    ]
    public interface IRenviDexService : IEchoingDataService
    {
        /// <summary>
        /// Opens a specific document.
        /// </summary>
        /// <param name="envelopeId">The document envelope.</param>
        /// <param name="action">Action to do upon opening.</param>
        /// <param name="version">Version expected.</param>
        void Open(string envelopeId, OpenAction action, string version = default);
    }
}
