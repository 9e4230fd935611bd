/*
 * Keeps an ordered list of NdProfileAttribute objects for COM clients behind
 * INdProfileAttributesCollection, with index access, append, remove by index and foreach support.
 * Bulk loading goes through InitializeFromTextualRepresentation, which Clone also uses to copy the
 * entries into a new instance. Copies share the attribute objects themselves, so editing a field
 * through one collection shows through the other.
 */
namespace ZentaNor.Client.COM.Models
{
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.ComVisible(true)]
    [global::System.Runtime.InteropServices.ClassInterface(global::System.Runtime.InteropServices.ClassInterfaceType.None)]
    [global::System.Runtime.InteropServices.ComDefaultInterface(typeof(global::ZentaNor.Client.COM.Interfaces.INdProfileAttributesCollection))]
    [global::System.Runtime.InteropServices.Guid("3DEF8CD5-76DC-4EC1-B062-AB012FBF9729")]
    [global::System.Runtime.InteropServices.ProgId("ZentaNor.NdProfileAttributesCollection")]
    [global::System.Obsolete("Use only in IRenviDexAddInUtilities and IEchoingDataService(Add-in extensibility).")]
    public class NdProfileAttributesCollection : global::ZentaNor.Client.COM.Interfaces.INdProfileAttributesCollection, global::System.Collections.IEnumerable, global::System.ICloneable
    {
        private readonly global::System.Collections.Generic.IList<NdProfileAttribute> profileAttributes;

        public NdProfileAttributesCollection()
        {
            profileAttributes = new global::System.Collections.Generic.List<NdProfileAttribute>();
        }

        /// <summary>
        /// Appends each element in the given order after any existing entries, without clearing
        /// first. A null argument is ignored and leaves the collection unchanged, and calling this
        /// twice with the same two items yields four entries.
        /// </summary>
        public void InitializeFromTextualRepresentation(global::System.Collections.Generic.ICollection<NdProfileAttribute> profileAttributesList)
        {
            if (profileAttributesList != null)
            {
                foreach (var profileAttribute in profileAttributesList)
                {
                    profileAttributes.Add(profileAttribute);
                }
            }
        }

        public global::System.Collections.IEnumerator GetEnumerator()
        {
            return profileAttributes.GetEnumerator();
        }

        public NdProfileAttribute this[int key]
        {
            get => profileAttributes[key];
            set => profileAttributes[key] = value;
        }

        public void Add(NdProfileAttribute value) => profileAttributes.Add(value);

        public int Count => profileAttributes.Count;

        /// <summary>
        /// Removes by position; an index outside 0 to Count minus one throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public void Remove(int index) => profileAttributes.RemoveAt(index);

        public override string ToString()
        {
            var result = new global::System.Text.StringBuilder();

            foreach (var profileAttribute in profileAttributes)
            {
                // IndexOf scans from the start and returns the first matching reference, so an
                // attribute added twice prints its first index both times. The scan makes the
                // whole output quadratic in Count, and entries are joined with no separator.
                result.Append(string.Format("Index: {0}, ProfileAttribute: {1}", profileAttributes?.IndexOf(profileAttribute), profileAttribute));
            }

            return result.ToString();
        }

        /// <summary>
        /// Lets callers holding ICloneable get the same shallow copy as the typed Clone below.
        /// </summary>
        object global::System.ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// Builds a new list holding the same NdProfileAttribute references. Replacing an entry in
        /// the copy leaves the source alone, but changing an attribute's Value affects both
        /// collections.
        /// </summary>
        public NdProfileAttributesCollection Clone()
        {
            var clonedAttributes = new NdProfileAttributesCollection();
            clonedAttributes.InitializeFromTextualRepresentation(profileAttributes);

            return clonedAttributes;
        }

    }

}
