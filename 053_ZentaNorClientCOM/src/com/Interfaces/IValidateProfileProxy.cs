/*
 * Counterpart of IValidateProfile that adds the ValidateAsyncEvent event. Both Validate and
 * ValidateAsync carry the journal method attribute and label the document ID parameter "doc id";
 * raiseEvent is not marked.
 */
using ZentaNor.Client.COM.Helpers;

namespace ZentaNor.Client.COM.Interfaces
{
    public interface IValidateProfileProxy
    {
        event ValidateProfileEventHandler ValidateAsyncEvent;
        
        void SetAuthorizationContext(IAuthorizationContext context);

        IValidateProfileResult CheckResult();

        [JournalMethod]
        IValidateProfileResult Validate(
            [JournalParameter(Name = "doc id")] string documentId);

        [JournalMethod]
        void ValidateAsync(
            [JournalParameter(Name = "doc id")] string documentId,
            bool raiseEvent = true);
    }
}
