using System.Runtime.InteropServices;
using ZentaNor.Client.COM.Enums;

namespace ZentaNor.Client.COM.Interfaces;

/// <summary>
/// Defines the entity, which holds the result of async retrieval of the database favorite workspace result.
/// </summary>
[ComVisible(true)]
[Guid("C3949DD3-949C-449A-B76C-967739F65E34")]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface IAddFavoriteWorkspaceResult
{
    /// <summary>
    /// Gets the information whether the process has been finished or not.
    /// </summary>
    [DispId(1)]
    bool ResultReady { get; }

    /// <summary>
    /// Gets the result of the <see cref="IExtensibilityContext.AddFavoriteWorkspaceAsync"/> method.
    /// </summary>
    /// <remarks>
    /// The value will be equal to <see cref="ExtensibilityResult.Canceled"/> if the user rejected the container selection dialog.
    /// The value will be equal to <see cref="ExtensibilityResult.Failed"/> if there were any issues with the backend call.
    /// The value will be equal to <see cref="ExtensibilityResult.Successful"/> if the result retrieval has been completed successfully.
    /// </remarks>
    [DispId(2)]
    int Result { get; }

    /// <summary>
    /// Gets the id of the newly created workspace from the favorites workspace opening.
    /// The value will be null if there were errors.
    /// </summary>
    [DispId(3)]
    string WorkspaceId { get; }

    /// <summary>
    /// Gets the collection of profile attributes for the newly created workspace from the favorites workspace opening.
    /// The value will be null if there were errors.
    /// </summary>
    [DispId(4)]
    IProfileAttributesCollection Attributes { get; }

    /// <summary>
    /// Entry point to initialize the result of container selection dialog.
    /// </summary>
    /// <param name="result">The <see cref="ExtensibilityResult"/> object.</param>
    /// <param name="workspaceId">The generated workspace id.</param>
    /// <param name="attributes">The fetched attributes for the new workspace.</param>
    [ComVisible(false)]
    void InitializeResult(ExtensibilityResult result, string workspaceId, IProfileAttributesCollection attributes);
}
