/*
 * Integer list for COM callers that passes Count, indexing, adding, removing and enumeration
 * straight to a private List<int>.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.COM.Models
{
    /// <summary>
    /// This is a necessary DTO for the moment because COM Interop
    /// does not support custom collections very easily.
    /// </summary>
    [Guid("220B9819-AFA4-4F76-BFB1-424535DF4AF0")]
    [ProgId("ZentaNor.IntegerCollection")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IIntegerCollection))]
    [ComVisible(true)]
    [Serializable]
    public class IntegerCollection : IIntegerCollection
    {
        private IList<int> collection;
        public IntegerCollection()
        {
            collection = new List<int>();
        }
        public int Count
        {
            get { return collection.Count; }
        }
        public int this[int key]
        {
            get { return collection[key]; }
            // The setter overwrites an existing slot and cannot append.
            set { collection[key] = value; }
        }

        public void Add(int value)
        {
            collection.Add(value);
        }

        /// <summary>
        /// Removes by position: RemoveAt(0) on [5, 7, 5] leaves [7, 5]. An index outside 0..Count-1
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        public void RemoveAt(int index)
        {
            collection.RemoveAt(index);
        }
        /// <summary>
        /// Removes by value, first match only: Remove(5) on [5, 7, 5] leaves [7, 5]. A value not in
        /// the list is ignored without error.
        /// </summary>
        public void Remove(int obj)
        {
            collection.Remove(obj);
        }
        public IEnumerator GetEnumerator()
        {
            return collection.GetEnumerator();
        }
    }
}
