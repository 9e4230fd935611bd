/*
 * Where a document appears: cabinets, repositories, containers, plus URL and email strings.
 */
using System.Collections.Generic;

namespace ZentaNor.Rest.Contracts.Models.V2
{
	public class LocationsModel
    {
        public IList<Principal> Cabinets { get; set; }
        public IList<Principal> Repositories { get; set; }
        public IList<BasicContainerInformation> Containers { get; set; }
        public string Url { get; set; }
        public string Email { get; set; }
    }
}
