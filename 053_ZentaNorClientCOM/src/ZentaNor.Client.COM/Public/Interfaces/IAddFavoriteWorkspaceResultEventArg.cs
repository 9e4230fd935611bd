using System.Runtime.InteropServices;
using ZentaNor.Client.COM.Enums;

namespace ZentaNor.Client.COM.Interfaces;

/// <summary>
/// Defines the representation of <see cref="IAddFavoriteWorkspaceResult"/> interface return type as see by COM object listeners.
/// </summary>
[ComVisible(true)]
[Guid("490F696D-25D4-420C-B209-93461E2A386C")]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface IAddFavoriteWorkspaceResultEventArg
{
    /// <summary>
    /// Gets the result of the <see cref="IExtensibilityContext.AddFavoriteWorkspaceAsync"/> method.
    /// </summary>
    /// <remarks>
    /// The value will be equal to <see cref="ExtensibilityResult.Canceled"/> if the user rejected the container selection dialog.
    /// The value will be equal to <see cref="ExtensibilityResult.Failed"/> if there were any issues with the backend call.
    /// The value will be equal to <see cref="ExtensibilityResult.Successful"/> if the result retrieval has been completed successfully.
    /// </remarks>
    [DispId(1)]
    int Result { get; }

    /// <summary>
    /// Gets the id of the newly created workspace from the favorites workspace opening.
    /// The value will be null if there were errors.
    /// </summary>
    [DispId(2)]
    string WorkspaceId { get; }

    /// <summary>
    /// Gets the collection of profile attributes for the newly created workspace from the favorites workspace opening.
    /// The value will be null if there were errors.
    /// </summary>
    [DispId(3)]
    IProfileAttributesCollection Attributes { get; }
}
