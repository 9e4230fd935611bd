/*
 * The id and display name of a repository, which cabinets reference through RepositoryId.
 */
namespace ZentaNor.LDService.Dashboard.Models
{
    public class RepositoryModel
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }
}
