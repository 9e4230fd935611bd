/*
 * List-backed collection of cabinet infos, exposed to COM. Add appends to the end, the indexer and
 * Remove work by zero-based position, and GetEnumerator hands out the list's own enumerator. The
 * backing list is private, so it changes only through these members.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace ZentaNor.Client.COM.Models
{
    [Serializable]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("2C0BF37A-3DBC-4A22-A667-0B6180556E2D")]
    [ProgId("ZentaNor.BrowseCabinetsCollection")]
    [ComDefaultInterface(typeof(Interfaces.IBrowseCabinetsCollection))]
    public class BrowseCabinetsCollection
        : Interfaces.IBrowseCabinetsCollection
    {
        /// <summary>
        /// Created once in the constructor and never replaced.
        /// </summary>
        private readonly IList<Interfaces.IBrowseCabinetInfo> cabinets;

        public BrowseCabinetsCollection()
        {
            cabinets = new List<Interfaces.IBrowseCabinetInfo>();
        }

        public IEnumerator GetEnumerator()
        {
            return cabinets.GetEnumerator();
        }

        public Interfaces.IBrowseCabinetInfo this[int key]
        {
            // A key outside 0..Count-1 throws ArgumentOutOfRangeException from the underlying
            // List.
            get => cabinets[key];
            set => cabinets[key] = value;
        }

        public void Add(Interfaces.IBrowseCabinetInfo value)
        {
            cabinets.Add(value);
        }

        public int Count => cabinets.Count;

        /// <summary>
        /// Removing shifts later items down by one, so an index taken before the call can point at
        /// a different cabinet afterwards.
        /// </summary>
        public void Remove(int index) => cabinets.RemoveAt(index);

        public override string ToString()
        {
            var sb = new StringBuilder();

            foreach (var cabinet in cabinets)
            {
                // Entries are appended back to back with no separator. Two cabinets give 'Index:
                // 0, CabinetInfo: {...}Index: 1, CabinetInfo: {...}', and an empty collection
                // yields an empty string.
                sb.AppendFormat("Index: {0}, CabinetInfo: {1}", cabinets?.IndexOf(cabinet), cabinet);
            }

            return sb.ToString();
        }
    }
}
