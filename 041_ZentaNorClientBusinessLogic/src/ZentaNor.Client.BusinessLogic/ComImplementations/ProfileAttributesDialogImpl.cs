/*
 * Exposes the profile attributes dialog through IProfileAttributesDialogImpl by passing all calls
 * and the one event to an injected IProfileAttributesDialogProxy. The outcome can be read back
 * through CheckResult or received through ProfileSelectionResultEvent, and both come from the
 * proxy. Show is the only method that changes an argument: it converts the untyped parent window
 * handle before calling the proxy.
 */
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.Common.Contracts.Interfaces;

namespace ZentaNor.Client.BusinessLogic.ComImplementations
{
    public class ProfileAttributesDialogImpl : IProfileAttributesDialogImpl
    {
        #region Fields

        private readonly IProfileAttributesDialogProxy profileAttributesDialogProxy;

        #endregion

        #region Ctor

        /// <summary>
        /// Stores the proxy without checks; it is the only state this object keeps.
        /// </summary>
        public ProfileAttributesDialogImpl(IProfileAttributesDialogProxy profileAttributesDialogProxy)
        {
            this.profileAttributesDialogProxy = profileAttributesDialogProxy;
        }

        #endregion

        #region IProfileAttributesDialog

        public event ProfileSelectionResultEventHandler ProfileSelectionResultEvent
        {
            add => profileAttributesDialogProxy.ProfileSelectionResultEvent += value;
            remove=> profileAttributesDialogProxy.ProfileSelectionResultEvent -= value;
        }

        public void SetAuthorizationContext(IAuthorizationContext context)
        {
            profileAttributesDialogProxy.SetAuthorizationContext(context);
        }

        public IProfileSelectionResult CheckResult()
        {
            return profileAttributesDialogProxy.CheckResult();
        }

        public void Show(string cabinetId, IProfileAttributesCollection attributes = null, bool showProfileTemplates = false, bool workspaceOrganizingAttributesOnly = true, object parentWindowHandle = null, bool raiseEvent = true)
        {
            // Callers pass the handle as an object; ComDataHelper.CheckParentWindowHandle converts
            // it, and only that result reaches the proxy, with all other arguments unchanged.
            var parentIntPtr = ComDataHelper.CheckParentWindowHandle(parentWindowHandle);
            profileAttributesDialogProxy.Show(cabinetId, attributes, showProfileTemplates, workspaceOrganizingAttributesOnly, parentIntPtr, raiseEvent);
        }

        #endregion

    }
}
