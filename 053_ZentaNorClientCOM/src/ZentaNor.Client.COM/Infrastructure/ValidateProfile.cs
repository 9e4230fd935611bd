/*
 * Exposes profile validation of a document to COM in two forms, both forwarded to one injected
 * implementation. Validate returns its result directly. ValidateAsync takes raiseEvent and has
 * ValidateAsyncEvent and CheckResult alongside it.
 */
namespace ZentaNor.Client.COM.Infrastructure
{
    using System.Runtime.InteropServices;
    using Interfaces;

    [Guid("69456F80-0C90-4FCE-8D0A-B42282383682")]
    [ProgId("ZentaNor.ValidateProfile")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(IValidateProfileEvents))]
    public class ValidateProfile : StandardOleMarshalObject, IValidateProfile
    {
        /// <summary>
        /// Hidden from COM. The event accessors add handlers to this implementation's
        /// ValidateAsyncEvent, so the implementation owns the handler list.
        /// </summary>
        [ComVisible(false)]
        public IValidateProfileImpl ValidateProfileImpl { get; set; }

        public ValidateProfile(IValidateProfileImpl validateProfileImpl)
        {
            ValidateProfileImpl = validateProfileImpl;
        }

        public event ValidateProfileEventHandler ValidateAsyncEvent
        {
            add => ValidateProfileImpl.ValidateAsyncEvent += value;
            remove => ValidateProfileImpl.ValidateAsyncEvent -= value;
        }

        public void SetAuthorizationContext(IAuthorizationContext context)
        {
            ValidateProfileImpl.SetAuthorizationContext(context);
        }

        public IValidateProfileResult CheckResult()
        {
            return ValidateProfileImpl.CheckResult();
        }

        public void ValidateAsync(string documentId, bool raiseEvent = true)
        {
            ValidateProfileImpl.ValidateAsync(documentId, raiseEvent);
        }

        /// <summary>
        /// Takes only the document id, with no raiseEvent flag, and returns the implementation's
        /// result object unchanged.
        /// </summary>
        public IValidateProfileResult Validate(string documentId)
        {
            return ValidateProfileImpl.Validate(documentId);
        }
    }
}
