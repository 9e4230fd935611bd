/*
 * Instance contract over COM release calls: one object, a list, a raw interface pointer, or a
 * final release; two return an int.
 */
using System.Collections.Generic;

namespace ZentaNor.Client.Common.Interfaces
{
    public interface IMarshalWrapper
    {
        void ReleaseComObject(object obj);

        void ReleaseComObjects(IList<object> items);

        int Release(System.IntPtr pUnk);

        int FinalReleaseComObject(object o);
    }
}
