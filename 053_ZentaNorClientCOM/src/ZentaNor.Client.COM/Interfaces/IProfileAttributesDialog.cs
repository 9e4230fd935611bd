using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    /// <summary>
    /// Interface that represents an open dialog useful to select a profile.
    /// </summary>
    [Guid("930531AD-44DC-4AAA-8B87-73E4B7857EB1")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IProfileAttributesDialog
    {
        /// <summary>
        /// Sets the authorization context.
        /// </summary>
        /// <param name="context">The context.</param>
        [DispId(1)]
        void SetAuthorizationContext(IAuthorizationContext context);

        /// <summary>
        /// Checks the result. This might return null.
        /// </summary>
        /// <returns></returns>
        [DispId(2)]
        IProfileSelectionResult CheckResult();

        /// <summary>
        /// Shows the dialog using the supplied parameters.
        /// </summary>
        /// <param name="cabinetId">The cabinet id.</param>
        /// <param name="attributes">The attributes to use.</param>
        /// <param name="showProfileTemplates">if set to <c>true</c> to allow selection of a profile template.</param>
        /// <param name="workspaceOrganizingAttributesOnly">if set to <c>true</c> [workspace organizing attribute only].</param>
        /// <param name="parentWindowHandle">The parent window handle.</param>
        /// <param name="raiseEvent">if set to <c>true</c> [raise event].</param>
        [DispId(3)]
        void Show(string cabinetId, IProfileAttributesCollection attributes = null, bool showProfileTemplates = false, bool workspaceOrganizingAttributesOnly = true, object parentWindowHandle = null, bool raiseEvent = true);
    }
}
