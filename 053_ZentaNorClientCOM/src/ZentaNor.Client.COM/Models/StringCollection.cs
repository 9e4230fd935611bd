/*
 * Wraps a list of strings as an ordered collection for COM clients behind IStringCollection, with
 * index access, appending, removal by index or by value, and foreach support. Duplicates and nulls
 * are kept, and every call goes straight to the list made in the constructor.
 */
namespace ZentaNor.Client.COM.Models
{
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.ComVisible(true)]
    [global::System.Runtime.InteropServices.ClassInterface(global::System.Runtime.InteropServices.ClassInterfaceType.None)]
    [global::System.Runtime.InteropServices.ComDefaultInterface(typeof(global::ZentaNor.Client.COM.Interfaces.IStringCollection))]
    [global::System.Runtime.InteropServices.Guid("397D0206-396F-4E36-BC1B-04DFC9CF214F")]
    [global::System.Runtime.InteropServices.ProgId("ZentaNor.StringCollection")]
    public class StringCollection : global::ZentaNor.Client.COM.Interfaces.IStringCollection, global::System.Collections.IEnumerable
    {
        private global::System.Collections.Generic.IList<string> collection;

        public StringCollection()
        {
            collection = new global::System.Collections.Generic.List<string>();
        }

        public int Count => collection.Count;

        public string this[int key] { get => collection[key]; set => collection[key] = value; }

        public void Add(string value) => collection.Add(value);

        public void RemoveAt(int index) => collection.RemoveAt(index);

        /// <summary>
        /// Removes only the first entry equal to obj under ordinal, case-sensitive comparison. If
        /// none matches, nothing happens and no error is raised.
        /// </summary>
        public void Remove(string obj) => collection.Remove(obj);

        public global::System.Collections.IEnumerator GetEnumerator() => collection.GetEnumerator();

        public override string ToString()
        {
            var sb = new global::System.Text.StringBuilder("{");
            // Uses this class's own enumerator. Items ["a", "b"] give "{'a'; 'b'; }", an empty
            // collection gives "{}", and a null item prints as ''.
            foreach (var item in this)
            {
                sb.AppendFormat("'{0}'; ", item);
            }
            sb.Append("}");
            return sb.ToString();
        }
    }

}
