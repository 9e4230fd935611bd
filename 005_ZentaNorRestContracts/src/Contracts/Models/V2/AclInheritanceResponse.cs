/*
 * Lists the default cabinet access groups, read from JSON key defaultcabinetaccess, alongside a
 * permission list.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZentaNor.Rest.Contracts.Models.V2
{
	public class AclInheritanceResponse
    { 
        [JsonProperty("defaultcabinetaccess")]
        public IList<DefaultGroupInformation> DefaultCabinetAccess { get; set; }
        public IList<Permission> AccessList { get; set; }
    }
}
