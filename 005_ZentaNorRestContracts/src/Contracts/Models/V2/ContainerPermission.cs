/*
 * Permission that may additionally flag an external principal; null leaves it unset.
 */
namespace ZentaNor.Rest.Contracts.Models.V2
{
	public class ContainerPermission : Permission
    {
        public bool? IsExternal { get; set; }
    }
}
