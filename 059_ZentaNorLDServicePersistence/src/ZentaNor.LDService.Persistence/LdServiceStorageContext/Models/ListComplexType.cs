/*
 * Base for list-valued entity properties stored as one JSON column: the ORM reads and writes the
 * Serialized string, which mirrors the list's items.
 */
namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Models
{
    using System.Collections.Generic;

    using Newtonsoft.Json;

    public abstract class ListComplexType<T> : List<T>
    {
        protected ListComplexType()
        {
            // For ORM.
        }

        protected ListComplexType(IEnumerable<T> collection)
            : base(collection)
        {
            // For ORM.
        }

        /// <summary>
        /// Excluded from JSON, so serializing yields only the items, e.g. items 1 and 2 give
        /// "[1,2]".
        /// </summary>
        [JsonIgnore]
        public string Serialized
        {
            get
            {
                return JsonConvert.SerializeObject(this);
            }

            set
            {
                // Setting replaces the contents, and null or whitespace leaves the list empty.
                this.Clear();
                if (!string.IsNullOrWhiteSpace(value))
                {
                    var items = JsonConvert.DeserializeObject<IEnumerable<T>>(value);
                    this.AddRange(items);
                }
            }
        }
    }
}
