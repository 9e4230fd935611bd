using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces;

/// <summary>
/// Defines the entity, which holds the result of container selection dialog.
/// </summary>
[ComVisible(true)]
[Guid("E20CC03E-05CC-4447-968F-4A198016385F")]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface IContainerSelectionResult
{
    /// <summary>
    /// Gets the information whether the process has been finished or not.
    /// </summary>
    [DispId(1)]
    bool ResultReady { get; }

    /// <summary>
    /// Gets the result of the <see cref="IExtensibilityContext.ShowExtendedContainerSelectionDialog"/> method.
    /// </summary>
    [DispId(2)]
    int Result { get; }

    /// <summary>
    /// Gets the text path to selected container.
    /// </summary>
    [DispId(3)]
    string ContainerPath { get; }

    /// <summary>
    /// Gets the selected container cabinet id.
    /// </summary>
    [DispId(4)]
    string CabinetId { get; }

    /// <summary>
    /// Gets the id of the selected container in the dialog.
    /// </summary>
    [DispId(6)]
    string ContainerId { get; }

    /// <summary>
    /// Gets the selected container information about profile attributes.
    /// </summary>
    [DispId(5)]
    IProfileAttributesCollection ProfileAttributes { get; }

    /// <summary>
    /// Entry point to initialize the result of container selection dialog.
    /// </summary>
    /// <param name="result">The <see cref="ExtensibilityResult"/> object.</param>
    /// <param name="containerPath">The Container path</param>
    /// <param name="cabinetId">The Selected Cabinet Id</param>
    /// <param name="containerId">The selected Container id</param>
    /// <param name="attributes">The collection of profile attributes for the selected container.</param>
    [ComVisible(false)]
    void InitializeResult(ExtensibilityResult result, string containerPath, string cabinetId, string containerId,
        IProfileAttributesCollection attributes);
}
