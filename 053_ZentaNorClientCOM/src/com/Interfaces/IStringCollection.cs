/*
 * String list exposed to COM clients with indexing, adding, counting and removal by index or by
 * value.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    [ComVisible(true)]
    [GuidAttribute("F002B706-FD3C-4C77-923F-669EAEFF5A10")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IStringCollection : IEnumerable
    {
        /// <summary>
        /// DispId -4 is the standard DISPID_NEWENUM, which lets late-bound clients enumerate with
        /// For Each; new hides the inherited IEnumerable member.
        /// </summary>
        [DispId(-4)]
        new IEnumerator GetEnumerator();
        /// <summary>
        /// DispId 0 makes the indexer the default member, so late-bound clients can write coll(i).
        /// </summary>
        [DispId(0)]
        string this[int key] { get; set; }
        [DispId(1)]
        void Add(String value);
        [DispId(2)]
        Int32 Count { get; }
        [DispId(3)]
        void RemoveAt(Int32 index);
        [DispId(4)]
        void Remove(String obj);
    }
}
