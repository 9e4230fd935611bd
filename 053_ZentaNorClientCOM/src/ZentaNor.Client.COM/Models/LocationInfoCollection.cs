/*
 * Wraps a list of ILocationInfo items in an index-based collection that COM clients reach through
 * ILocationInfoCollection and .NET code can walk with foreach. Every member forwards straight to
 * the list created in the constructor, so the order is insertion order and duplicates and null
 * entries are kept.
 */
namespace ZentaNor.Client.COM.Models
{
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.ComVisible(true)]
    [global::System.Runtime.InteropServices.ClassInterface(global::System.Runtime.InteropServices.ClassInterfaceType.None)]
    [global::System.Runtime.InteropServices.ComDefaultInterface(typeof(global::ZentaNor.Client.COM.Interfaces.ILocationInfoCollection))]
    [global::System.Runtime.InteropServices.Guid("907819AE-7C49-43B0-9A04-4A8BD253D228")]
    [global::System.Runtime.InteropServices.ProgId("ZentaNor.LocationInfoCollection")]
    public class LocationInfoCollection : global::ZentaNor.Client.COM.Interfaces.ILocationInfoCollection, global::System.Collections.IEnumerable
    {
        private global::System.Collections.Generic.IList<global::ZentaNor.Client.COM.Interfaces.ILocationInfo> selectResults;

        public LocationInfoCollection()
        {
            selectResults = new global::System.Collections.Generic.List<global::ZentaNor.Client.COM.Interfaces.ILocationInfo>();
        }

        public int Count => selectResults.Count;

        public global::ZentaNor.Client.COM.Interfaces.ILocationInfo this[int key]
        {
            // Reads and writes go straight to the list, so an index below zero or at or past Count
            // throws ArgumentOutOfRangeException instead of growing the collection.
            get => selectResults[key];
            set => selectResults[key] = value;
        }

        public void Add(global::ZentaNor.Client.COM.Interfaces.ILocationInfo value) => selectResults.Add(value);

        /// <summary>
        /// Removes by position, not by value, and later items shift down one place: removing index
        /// 0 from three items moves the old index 1 to index 0.
        /// </summary>
        public void Remove(int index) => selectResults.RemoveAt(index);

        public global::System.Collections.IEnumerator GetEnumerator()
        {
            // Hands out the list's own enumerator, so adding or removing items while a loop runs
            // makes the next step throw InvalidOperationException.
            return selectResults.GetEnumerator();
        }
    }

}
