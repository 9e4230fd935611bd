/*
 * Adds the .NET ValidateAsyncEvent to the COM-visible profile validation interface.
 */
namespace ZentaNor.Client.COM.Interfaces
{
    public interface IValidateProfileImpl : IValidateProfile
    {
        event ValidateProfileEventHandler ValidateAsyncEvent;
    }
}
