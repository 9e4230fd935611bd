/*
 * Message carrying the ids of controls to invalidate, given as any number of arguments.
 */
namespace ZentaNor.Client.WordAddIn
{
    public class InvalidateControlMessage
    {
		public string[] controlsIds;

        public InvalidateControlMessage(params string[] ids) => controlsIds = ids;
    }
}
