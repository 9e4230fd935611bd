namespace ZentaNor.Client.WordAddIn
{
    public class InvalidateControlMessage
    {
		public string[] controlsIds;

        public InvalidateControlMessage(string[] ids) => controlsIds = ids;
    }
}
