/*
 * Index-addressable collection of new-version upload items for COM clients, who fill it with Add,
 * Remove and the settable indexer.
 */
using System.Collections;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    [ComVisible(true)]
    [Guid("D4924EFA-681B-4B1E-A8CA-D2B70FE143CB")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDocumentsNewVersionUploadDto
    {
        /// <summary>
        /// Dispatch id -4 is the standard enumerator id, which lets late-bound clients loop over
        /// the collection with For Each.
        /// </summary>
        [DispId(-4)]
        IEnumerator GetEnumerator();

        /// <summary>
        /// Dispatch id 0 makes the indexer the default member, so clients can write coll(i) without
        /// naming it.
        /// </summary>
        [DispId(0)]
        IDocumentNewVersionUploadDto this[int key] { get; set; }

        [DispId(1)]
        void Add(IDocumentNewVersionUploadDto value);

        [DispId(2)]
        int Count { get; }

        [DispId(3)]
        void Remove(int index);
    }
}
