/*
 * Command naming a container and a list of envelope strings.
 */
using System.Collections.Generic;

namespace ZentaNor.Rest.Contracts.Models.V2
{
	public class FileCommand : Command
    {
        public string Container { get; set; }
        public List<string> Envelopes { get; set; }
    }
}
