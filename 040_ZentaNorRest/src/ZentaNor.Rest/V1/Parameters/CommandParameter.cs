/*
 * Carries a command request parameter whose value the caller chooses, with two static names,
 * clientAdd and clientRemove, for adding to and removing from the sync list.
 */
using ZentaNor.Rest.Infrastructure.RequestParameters;

namespace ZentaNor.Rest.V1.Parameters
{
    public class CommandParameter : RequestParameter<string>
    {
        public CommandParameter(string value) : base("command", value)
        {
        }

        public static string AddToSyncListCommand => "clientAdd";
        public static string RemoveFromSyncListCommand => "clientRemove";
    }
}
