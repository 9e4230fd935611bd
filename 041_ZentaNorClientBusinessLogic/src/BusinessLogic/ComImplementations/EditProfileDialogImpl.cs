/*
 * Forwards a profile editing dialog to an injected proxy. Show takes a document id and optional
 * attributes, passes the parent window handle through ComDataHelper.CheckParentWindowHandle and
 * hands everything on. The result comes back through EditProfileResultEvent, which is attached
 * directly to the proxy, or through CheckResult.
 */
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.BusinessLogic.ComImplementations
{
    public class EditProfileDialogImpl : IEditProfileDialogImpl
    {
        private readonly IEditProfileDialogProxy editProfileDialogProxy;

        public EditProfileDialogImpl(IEditProfileDialogProxy editProfileDialogProxy)
        {
            this.editProfileDialogProxy = editProfileDialogProxy;
        }

        public event EditProfileEventHandler EditProfileResultEvent
        {
            add
            {
                this.editProfileDialogProxy.EditProfileResultEvent += value;
            }

            remove
            {
                this.editProfileDialogProxy.EditProfileResultEvent -= value;
            }
        }

        /// <summary>
        /// Not virtual, unlike several sibling wrappers, so a subclass cannot extend it to reach
        /// another proxy.
        /// </summary>
        public void SetAuthorizationContext(IAuthorizationContext context)
        {
            this.editProfileDialogProxy.SetAuthorizationContext(context);
        }

        public IEditProfileResult CheckResult()
        {
            return this.editProfileDialogProxy.CheckResult();
        }

        public void Show(
            string docID,
            IProfileAttributesCollection attributes = null,
            object parentWindowHandle=null,
            bool raiseEvent = true)
        {
            var parentWindowHandleChecked = ComDataHelper.CheckParentWindowHandle(parentWindowHandle);
            // docID is forwarded unchecked. attributes may stay null, as its default allows.
            this.editProfileDialogProxy.Show(docID, attributes, parentWindowHandleChecked, raiseEvent);
        }
    }
}
