/*
 * Small copy of a change command's item ID, command type and name, with no key or storage
 * attributes.
 */
namespace ZentaNor.SyncClient.Common.DAL.Models
{
    public class NdChangeCommandInfo
    {
        public NdChangeCommandInfo()
        {            
        }

        /// <summary>
        /// Copies the three fields from the given command; a null command throws.
        /// </summary>
        public NdChangeCommandInfo(ChangeCommand changeCommand)
        {
            this.ItemId = changeCommand.ItemId;
            this.Command = changeCommand.Command;
            this.Name = changeCommand.Name;
        }

        public string ItemId { get; set; }

        public string Command { get; set; }

        public string Name { get; set; }
    }
}
