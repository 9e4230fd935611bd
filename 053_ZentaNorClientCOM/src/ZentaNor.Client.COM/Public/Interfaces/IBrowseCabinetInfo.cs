using System;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces;

/// <summary>
/// Defines an object which holds the information about a browse cabinet.
/// </summary>
/// <remarks>
/// This object exists to be used along with the cabinet dialog as initial values for the form.
/// Should the user select another cabinet during the process - the information provided via this object will be discarded completely.
/// The values for those properties could be null, if the user specifies that in the Extensibility API.
/// If any properties of this entity are null, the exact cabinet dialog information will not be pre-populated for the user.
/// </remarks>
[ComVisible(true)]
[Guid("1813DBC1-DBDD-44C1-BCFD-C785D2ED84BC")]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface IBrowseCabinetInfo
{
    /// <summary>
    /// Gets or sets the cabinet id.
    /// </summary>
    [DispId(1)]
    string Id { get; set; }

    /// <summary>
    /// Gets or sets the cabinet name.
    /// </summary>
    [DispId(2)]
    string Name { get; set; }

    /// <summary>
    /// Gets or sets the cabinet repository id.
    /// </summary>
    [DispId(3)]
    string RepositoryId { get; set; }

    /// <summary>
    /// Gets or sets the cabinet repository name that it is located on.
    /// </summary>
    [DispId(4)]
    string RepositoryName { get; set; }

    /// <summary>
    /// Gets or sets the list with types of containers which cannot be selected by the user during the cabinet dialog process.
    /// </summary>
    /// <remarks>
    /// This list contains values in form of <see cref="ContainerType"/>.
    /// </remarks>
    [DispId(5)]
    IStringCollection ForbiddenContainerTypes { get; set; }

    /// <summary>
    /// This holds a ProfileAttributesPresence value as a plain int so COM scripts can pass it. The
    /// defined values run from 0 (PresentAndMandatory, documented as the default) to 4 (ReadOnly).
    /// An int is not tied to the enum by the type system, so other numbers can also arrive here.
    /// </summary>
    [DispId(6)]
    int ProfileAttributesPresence { get; set; }
}
