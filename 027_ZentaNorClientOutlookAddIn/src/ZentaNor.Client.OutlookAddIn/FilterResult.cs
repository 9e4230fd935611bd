/*
 * Holds an RDOMail together with an encryption flag and an item id string.
 */
using Redemption;

namespace ZentaNor.Client.OutlookAddIn
{
    internal class FilterResult
    {
        public RDOMail Mail { set; get; }
        public bool IsEncrypted { set; get; }
        public string NdItemId { set; get; }
    }
}
