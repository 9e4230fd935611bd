/*
 * Lists the kinds of queued task; Add is the only member, with value 0.
 */
namespace ZentaNor.Client.Dal.Entities
{
    public enum TaskQueueType
    {
        Add
    }
}
