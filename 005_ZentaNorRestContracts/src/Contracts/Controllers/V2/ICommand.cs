using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V2;

namespace ZentaNor.Rest.Contracts.Controllers.V2
{
    /// <summary>
    /// Every command travels in the CommandRequest body. Two insertAfter entries insert two
    /// separators, and insertAt counts from 0.
    /// </summary>
    public interface ICommand
    {        /// <summary>
             /// Inserts a band or multiple bands of dividers into a container.  
             /// The item being inserted is placed at the insertAfter location so it is in the next relative position to the item originally. 
             /// You can also use the insertAt value to set specifically where it is inserted, where 0 is the first item in the container.
             /// 
             /// When an insertAfter or insertAt is passed in, 1 separator will be inserted for every insertAfter object. So if there are two
             /// insertAfter objects, 2 seperators will be inserted.
             /// </summary>
        OperationResult<CommandResponse> PostCommands(CommandRequest commandRequest);
    }
}
