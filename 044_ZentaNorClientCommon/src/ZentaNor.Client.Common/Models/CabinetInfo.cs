/*
 * Plain cabinet descriptor with its repository, a logo address string, and the id and plural name
 * of its workspace attribute.
 */
namespace ZentaNor.Client.Common.Models
{
    public class CabinetInfo
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string WorkspaceAttributePluralName { get; set; }

        public int WorkspaceAttributeId { get; set; }

        public string RepositoryId { get; set; }

        public string RepositoryName { get; set; }

        public string LogoUri { get; set; }
    }
}
