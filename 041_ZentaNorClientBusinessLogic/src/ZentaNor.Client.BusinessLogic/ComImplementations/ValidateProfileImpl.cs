/*
 * Forwards profile validation to an injected IValidateProfileProxy. It offers two paths: Validate
 * returns the result directly, and ValidateAsync returns nothing and leaves the outcome to
 * ValidateAsyncEvent or a later CheckResult call, all served by the same proxy.
 */
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.BusinessLogic.ComImplementations
{
    public class ValidateProfileImpl : IValidateProfileImpl
    {
        private readonly IValidateProfileProxy validateProfileProxy;

        public ValidateProfileImpl(IValidateProfileProxy validateProfileProxy)
        {
            this.validateProfileProxy = validateProfileProxy;
        }
        public event ValidateProfileEventHandler ValidateAsyncEvent
        {
            add => validateProfileProxy.ValidateAsyncEvent += value;
            remove => validateProfileProxy.ValidateAsyncEvent -= value;
        }

        public IValidateProfileResult CheckResult()
        {
            return validateProfileProxy.CheckResult();
        }

        public void SetAuthorizationContext(IAuthorizationContext context)
        {
            validateProfileProxy.SetAuthorizationContext(context);
        }

        public IValidateProfileResult Validate(string documentId)
        {
            return validateProfileProxy.Validate(documentId);
        }

        /// <summary>
        /// raiseEvent is forwarded as given; the outcome itself stays on the proxy.
        /// </summary>
        public void ValidateAsync(string documentId, bool raiseEvent = true)
        {
            validateProfileProxy.ValidateAsync(documentId, raiseEvent);
        }
    }
}
