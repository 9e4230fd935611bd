/*
 * Serializable cabinet reference for search, with one shared Empty instance whose fields are null;
 * because that instance is mutable, setting its fields changes it for all code that reads Empty.
 */
using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.Models
{
    [DataContract]
    public class SearchCabinetInfo
    {
        private static readonly SearchCabinetInfo empty = new SearchCabinetInfo();

        public static SearchCabinetInfo Empty { get { return empty; } }

        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string RepositoryId { get; set; }

        public override string ToString()
        {
            return $"Repo: '{RepositoryId}' Cab: {Name}['{Id}']";
        }
    }
}
