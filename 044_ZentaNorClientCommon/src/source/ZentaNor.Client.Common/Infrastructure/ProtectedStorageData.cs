/*
 * Key/value list serialized to XML to back the protected storage file. Each entry becomes an Items
 * element with Key and Value attributes directly under a StorageData root. Setting a key updates
 * the existing entry or appends a new one.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using ZentaNor.Client.Common.Interfaces;

namespace ZentaNor.Client.Common.Infrastructure
{
    [XmlRoot("StorageData")]
    public class ProtectedStorageData
    {
        public ProtectedStorageData()
        {
            Items = new List<ProtectedStorageItem>();
        }

        [XmlElement]
        public List<ProtectedStorageItem> Items { get; set; }

        public void SetItemValue(string key, string value)
        {
            // SingleOrDefault throws if a loaded file holds the same key twice; SetItemValue
            // itself never adds a duplicate.
            var item = Items.SingleOrDefault(x => x.Key == key);
            if (item == null)
            {
                Items.Add(new ProtectedStorageItem
                {
                    Key = key,
                    Value = value,
                });
            }
            else
            {
                item.Value = value;
            }
        }

        public string GetItemValue(string key)
        {
            var item = Items.SingleOrDefault(x => x.Key == key);
            return item.NullCheck(x => x.Value, null);
        }
    }
}
