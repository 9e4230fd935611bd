/*
 * Per-document upload results as seen by COM clients: enumerable, indexable and countable, but
 * with no setter. Add is marked not COM-visible, so only managed code can append entries.
 */
using System.Collections;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    [ComVisible(true)]
    [Guid("8E1906C9-794D-4172-AA89-BE800C4900E0")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDocumentsNewVersionUploadResultCollection
    {
        /// <summary>
        /// Enumerator id -4 enables For Each over the results in late-bound clients.
        /// </summary>
        [DispId(-4)]
        IEnumerator GetEnumerator();

        [DispId(0)]
        IDocumentNewVersionUploadResult this[int key] { get; }

        [DispId(1)]
        int Count { get; }

        [ComVisible(false)]
        void Add(IDocumentNewVersionUploadResult value);
    }
}
