/*
 * Collects string key and value pairs for one logging event and rejects repeated keys. Keys
 * compare case-insensitively with ordinal rules, so the same name in another case counts as a
 * duplicate. GetEventData hands out the live dictionary itself, so entries added through it skip
 * the duplicate check in AddEventData.
 */
namespace ZentaNor.Client.COM.Models
{
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.ComVisible(true)]
    [global::System.Runtime.InteropServices.ClassInterface(global::System.Runtime.InteropServices.ClassInterfaceType.None)]
    [global::System.Runtime.InteropServices.ComDefaultInterface(typeof(global::ZentaNor.Client.COM.Interfaces.ISplunkEventData))]
    [global::System.Runtime.InteropServices.Guid("EFC1436C-03A4-4BA5-A0B7-46CF65CB8E5F")]
    [global::System.Runtime.InteropServices.ProgId("ZentaNor.SplunkEventData")]
    public class SplunkEventData : global::ZentaNor.Client.COM.Interfaces.ISplunkEventData
    {
        public void AddEventData(string key, string value)
        {
            // Adding "User" after "user" throws ArgumentException here, while a null key makes
            // ContainsKey throw ArgumentNullException instead. Null values are allowed.
            if (eventDataCollection.ContainsKey(key))
                throw new global::System.ArgumentException("Value with provided key already exists.");

            eventDataCollection.Add(key, value);
        }

        public global::System.Collections.Generic.Dictionary<string, string> GetEventData()
        {
            return eventDataCollection;
        }

        public override string ToString()
        {
            var result = new global::System.Text.StringBuilder();

            foreach (var item in eventDataCollection)
            {
                // Pairs are appended in the dictionary's enumeration order with no separator,
                // giving for example "key: a, value: 1key: b, value: 2".
                result.Append(string.Format("key: {0}, value: {1}", item.Key, item.Value));
            }

            return result.ToString();
        }


        private global::System.Collections.Generic.Dictionary<string, string> eventDataCollection = new global::System.Collections.Generic.Dictionary<string, string>(global::System.StringComparer.OrdinalIgnoreCase);
    }

}
