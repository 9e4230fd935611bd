/*
 * Sort state. SortField is an optional field index, and SortDescending holds a ListSortDirection
 * value rather than a bool.
 */
using System.ComponentModel;
using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.Contracts.Infrastructure
{
    [DataContract]
    public class SortingInfo
    {
        [DataMember]
        public int? SortField { get; set; }

        [DataMember]
        public ListSortDirection SortDescending { get; set; }
    }
}
