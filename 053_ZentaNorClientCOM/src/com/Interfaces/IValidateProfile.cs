/*
 * Profile validation for a document ID, offered two ways. Validate returns an
 * IValidateProfileResult directly. ValidateAsync returns nothing, so its outcome is read later
 * through CheckResult; raiseEvent defaults to true.
 */
using ZentaNor.Client.COM.Helpers;
using System;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    [ComVisible(true)]
    [Guid("38435E89-B64A-4C8A-AD69-8692ED3FE9AF")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IValidateProfile
    {
        [DispId(1)]
        void SetAuthorizationContext(IAuthorizationContext context);

        [DispId(2)]
        IValidateProfileResult CheckResult();

        [DispId(3)]
        void ValidateAsync(string documentId, bool raiseEvent = true);

        [DispId(4)]
        IValidateProfileResult Validate(string documentId);
    }
}
