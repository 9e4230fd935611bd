/*
 * Shows the profile editing dialog for a document id through one proxy, in two ways. Show blocks
 * and returns the result. ShowAsync returns nothing and has CheckResult and the forwarded event
 * beside it. The authorization context also goes only to that proxy.
 */
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Client.Common.Contracts.Interfaces;

namespace ZentaNor.Client.BusinessLogic.ComImplementations;

public class EditProfileDialogImpl2 : IEditProfileDialogImpl2
{
    private readonly IEditProfileDialogProxy2 editProfileDialogProxy2;

    public EditProfileDialogImpl2(IEditProfileDialogProxy2 editProfileDialogProxy2)
    {
        this.editProfileDialogProxy2 = editProfileDialogProxy2;
    }

    /// <summary>
    /// The public name EditProfileResultEvent2 maps onto the proxy's EditProfileResultEvent, so
    /// handlers are registered under that name on the proxy.
    /// </summary>
    public event EditProfileEventHandler2 EditProfileResultEvent2
    {
        add => editProfileDialogProxy2.EditProfileResultEvent += value;
        remove => editProfileDialogProxy2.EditProfileResultEvent -= value;
    }

    public IEditProfileResult2 CheckResult()
    {
        return editProfileDialogProxy2.CheckResult();
    }

    public void SetAuthorizationContext(IAuthorizationContext context)
    {
        editProfileDialogProxy2.SetAuthorizationContext(context);
    }

    /// <summary>
    /// Blocks until the proxy returns. The handle is converted first because the proxy takes a
    /// nullable native integer.
    /// </summary>
    public IEditProfileResult2 Show(string docID, object? parentWindowHandle = null)
    {
        nint? parentHandle = ComDataHelper.CheckParentWindowHandle(parentWindowHandle);
        return editProfileDialogProxy2.Show(docID, parentHandle);
    }

    /// <summary>
    /// Passes raiseEvent unchanged. CheckResult reads from the same proxy afterwards.
    /// </summary>
    public void ShowAsync(string docID, object? parentWindowHandle = null, bool raiseEvent = true)
    {
        nint? parentHandle = ComDataHelper.CheckParentWindowHandle(parentWindowHandle);
        editProfileDialogProxy2.ShowAsync(docID, parentHandle, raiseEvent);
    }
}
