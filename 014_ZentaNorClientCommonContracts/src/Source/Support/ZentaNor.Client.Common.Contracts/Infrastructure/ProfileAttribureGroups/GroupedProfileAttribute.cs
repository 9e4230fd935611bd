/*
 * Pairs an attribute Id with its Order within a group.
 */
namespace ZentaNor.Client.Common.Contracts.Infrastructure.ProfileAttribureGroups
{
    public class GroupedProfileAttribute
    {
        public int Order { get; set; }
        public int Id { get; set; }
    }
}
