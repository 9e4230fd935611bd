/*
 * A home page section with id, name, column, hidden flag and full document records.
 */
using System.Collections.Generic;

namespace ZentaNor.Rest.Contracts.Models.V2
{
	public class HomePageSectionInfoResponse
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public int Column { get; set; }
        public bool Hidden { get; set; }
        public List<DocumentModel> Items { get; set; }
    }
}
