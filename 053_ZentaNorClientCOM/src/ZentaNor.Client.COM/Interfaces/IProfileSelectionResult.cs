using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    /// <summary>
    /// Represents the Profile Selection dialogs's content.
    /// </summary>
    [Guid("200C3952-3FD1-46B7-AC7A-7E6B1C6F91B9")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IProfileSelectionResult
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
        /// Gets the cabinet id.
        /// </summary>
        [DispId(3)]
        string CabinetId { get; }

        /// <summary>
        /// Gets the profile attributes.
        /// </summary>
        [DispId(4)]
        IProfileAttributesCollection ProfileAttributes { get; }

        /// <summary>
        /// Initializes the result content when ResultReady is TRUE.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <param name="cabinetId">The cabinet id.</param>
        /// <param name="profileAttributes">The profile attributes.</param>
        [ComVisible(false)]
        void InitializeResult(ExtensibilityResult result, string cabinetId, IProfileAttributesCollection profileAttributes);
    }
}
