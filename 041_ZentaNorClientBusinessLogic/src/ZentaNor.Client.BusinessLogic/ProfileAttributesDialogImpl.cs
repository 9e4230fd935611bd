/*
 * Exposes a profile attribute dialog by forwarding each member to an injected proxy, with no
 * logging or exception handling of its own. The only data change is in Show, where the untyped
 * parent window handle is converted by ComDataHelper before it reaches the proxy.
 */
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.BusinessLogic
{
    public class ProfileAttributesDialogImpl : IProfileAttributesDialogImpl
    {
        private readonly IProfileAttributesDialogProxy profileAttributesDialogProxy;

        public ProfileAttributesDialogImpl(IProfileAttributesDialogProxy profileAttributesDialogProxy)
        {
            this.profileAttributesDialogProxy = profileAttributesDialogProxy;
        }

        /// <summary>
        /// Handlers are attached directly to the proxy's event, so the proxy raises them and owns
        /// the subscription list.
        /// </summary>
        public event ProfileSelectionResultEventHandler ProfileSelectionResultEvent
        {
            add
            {
                profileAttributesDialogProxy.ProfileSelectionResultEvent += value;
            }

            remove
            {
                profileAttributesDialogProxy.ProfileSelectionResultEvent -= value;
            }
        }

        public void SetAuthorizationContext(IAuthorizationContext context)
        {
            profileAttributesDialogProxy.SetAuthorizationContext(context);
        }

        public IProfileSelectionResult CheckResult()
        {
            return profileAttributesDialogProxy.CheckResult();
        }

        public void Show(string cabinetId, IProfileAttributesCollection attributes = null,
            bool showProfileTemplates = false, bool workspaceOrganizingAttributesOnly = true,
            object parentWindowHandle = null, bool raiseEvent = true)
        {
            // The caller passes the handle as object, defaulting to null, and
            // ComDataHelper.CheckParentWindowHandle converts it; any exception from that
            // conversion reaches the caller before Show is forwarded.
            var nullableParentWindowHandle = ComDataHelper.CheckParentWindowHandle(parentWindowHandle);

            profileAttributesDialogProxy.Show(cabinetId, attributes, showProfileTemplates,
                workspaceOrganizingAttributesOnly, nullableParentWindowHandle, raiseEvent);
        }
    }
}
