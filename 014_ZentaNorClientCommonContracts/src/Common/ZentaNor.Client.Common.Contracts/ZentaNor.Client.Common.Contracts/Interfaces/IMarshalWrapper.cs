/*
 * Wraps COM interop operations: releasing objects singly or in lists, releasing a raw pointer,
 * forcing garbage collection, looking up active objects by ProgID, and checking registration.
 */
using System.Collections.Generic;

namespace ZentaNor.Client.Common.Contracts.Interfaces;

public interface IMarshalWrapper
{
    void ReleaseComObject(object obj);

    /// <summary>
    /// forcePerformGarbageCollection defaults to true for list releases.
    /// </summary>
    void ReleaseComObjects(IList<object> items, bool forcePerformGarbageCollection = true);

    void Release(nint pUnk);

    void FinalReleaseComObject(object o);

    void FinalReleaseComObjects(IList<object> objects);

    void ForcePerformGarbageCollection();

    object GetActiveObject(string progId);

    object GetActiveObjectSafe(string progId);

    bool CheckComTypeIsRegistered(string progId);
}
