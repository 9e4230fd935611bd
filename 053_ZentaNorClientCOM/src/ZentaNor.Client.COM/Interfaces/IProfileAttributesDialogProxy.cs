using ZentaNor.Client.COM.Helpers;
using System;

namespace ZentaNor.Client.COM.Interfaces
{
    /// <summary>
    /// Interface that represents an internal dialog implementation methods and events
    /// </summary>
    public interface IProfileAttributesDialogProxy
    {
        /// <summary>
        /// Occurs after dialog result is available.
        /// </summary>
        event ProfileSelectionResultEventHandler ProfileSelectionResultEvent;

        /// <summary>
        /// Sets the authorization context.
        /// </summary>
        /// <param name="context">The context.</param>
        void SetAuthorizationContext(IAuthorizationContext context);

        /// <summary>
        /// Checks the result. This might return null.
        /// </summary>
        /// <returns></returns>
        IProfileSelectionResult CheckResult();

        /// <summary>
        /// Shows the dialog using the supplied parameters.
        /// </summary>
        /// <param name="cabinetId">The cabinet id.</param>
        /// <param name="attributes">The attributes to use.</param>
        /// <param name="showProfileTemplates">if set to <c>true</c> to allow selection of a profile template.</param>
        /// <param name="workspaceOrganizingAttributesOnly">if set to <c>true</c> [workspace organizing attribute only].</param>
        /// <param name="parentWindowHandle">The parent window handle.</param>
        /// <param name="raiseEvent">if set to <c>true</c> if you are interested in waiting for the dialog to close and capturing the event.</param>
        [JournalMethod]
        void Show(
            [JournalParameter(Name = "cabinet")]string cabinetId, 
            IProfileAttributesCollection attributes = null, 
            bool showProfileTemplates = false, 
            bool workspaceOrganizingAttributesOnly = true, 
            [JournalParameter(Name = "parent window")]IntPtr? parentWindowHandle = null, 
            bool raiseEvent = true);
    }
}
