using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    /// <summary>
    /// Represents the multiple selection dialog's content.
    /// </summary>
    [Guid("D7AAFF32-9DF9-4275-8012-DC7244C35430")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IMultipleSelectionDialogResult
    {
        /// <summary>
        /// Gets a value indicating whether the result's content is available.
        /// </summary>
        /// <value>
        /// <c>true</c> if the result's content is available; otherwise, <c>false</c>.
        /// </value>
        [DispId(1)]
        bool ResultReady { get; }

        /// <summary>
        /// Gets the result.
        /// </summary>
        [DispId(2)]
        int Result { get; }

        /// <summary>
        /// Gets the locations info.
        /// </summary>
        [DispId(3)]
        ILocationInfoCollection LocationsInfo { get; }

        /// <summary>
        /// Initializes the result content when ResultReady is TRUE.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <param name="locationsInfo">The locations information.</param>
        [ComVisible(false)]
        void InitializeResult(ExtensibilityResult result, ILocationInfoCollection locationsInfo);
    }
}
