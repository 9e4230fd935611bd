/*
 * Names a container by id, name and type; Ancestors nests this same type, so a chain of parent
 * containers can travel with it.
 */
using System.Collections.Generic;
using ZentaNor.Rest.Contracts.Enums.V2;

namespace ZentaNor.Rest.Contracts.Models.V2
{
	public class BasicContainerInformation
    {
        public string Name { get; set; }
        public string Id { get; set; }
        public ContainerType Type { get; set; }
        public List<BasicContainerInformation> Ancestors { get; set; }
    }
}
