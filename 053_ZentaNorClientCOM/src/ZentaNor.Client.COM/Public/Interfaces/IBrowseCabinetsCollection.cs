using System.Collections;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces;

/// <summary>
/// Defines a collection of <see cref="IBrowseCabinetInfo"/> entities.
/// </summary>
[ComVisible(true)]
[Guid("1D1DC2A3-E5A9-4FAD-A2E2-77C79DC3F590")]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface IBrowseCabinetsCollection
{
    /// <summary>
    /// DispId -4 is DISPID_NEWENUM, which lets For Each in scripts walk the collection.
    /// </summary>
    [DispId(-4)]
    IEnumerator GetEnumerator();

    /// <summary>
    /// DispId 0 makes the indexer the default member, so scripts can write coll(i).
    /// </summary>
    [DispId(0)]
    IBrowseCabinetInfo this[int key] { get; set; }

    /// <summary>
    /// Adds a given <see cref="IBrowseCabinetInfo"/> object to the collection.
    /// </summary>
    /// <param name="value"></param>
    [DispId(1)]
    void Add(IBrowseCabinetInfo value);

    /// <summary>
    /// Gets the items count in the collection.
    /// </summary>
    [DispId(2)]
    int Count { get; }

    /// <summary>
    /// Removes a given <see cref="IBrowseCabinetInfo"/> object from the collection.
    /// </summary>
    [DispId(3)]
    void Remove(int index);
}
