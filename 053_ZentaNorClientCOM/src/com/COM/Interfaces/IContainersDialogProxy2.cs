/*
 * Declares the managed-side counterpart of the extended selection members of
 * IContainersDialogImpl2: one result event, the authorization setter, the result accessor and the
 * extended Show method. It leaves out the basic selection and favorite workspace members that
 * IContainersDialog2 exposes, and the parent window is a nullable IntPtr instead of an object.
 */
using System;
using ZentaNor.Client.COM.Helpers;

namespace ZentaNor.Client.COM.Interfaces
{
    /// <summary>
    /// Proxy interface for the <see cref="IContainersDialogImpl2"/>.
    /// </summary>
    public interface IContainersDialogProxy2
    {
        /// <summary>
        /// Uses the same handler type as
        /// IContainersDialogImpl2.ExtendedContainerSelectionResultEvent.
        /// </summary>
        event ExtendedContainerSelectionResultEventHandler ExtendedContainerSelectionResultEvent;

        void SetAuthorizationContext(IAuthorizationContext context);

        IExtendedContainerSelectionResult CheckExtendedContainerSelectionDialogResult();

        /// <summary>
        /// The title, caption, attributes, showProfileAttributes and raiseEvent parameters have no
        /// JournalParameter name, and initialFileName is named "document name".
        /// </summary>
        [JournalMethod]
        void ShowExtendedContainerSelectionDialog(string dialogTitle, string selectButtonCaption,
                                                  [JournalParameter(Name = "cabinet")]string cabinetId = null, IProfileAttributesCollection attributes = null,
                                                  [JournalParameter(Name = "allow cabinet selection")]bool allowCabinetSelection = true,
                                                  [JournalParameter(Name = "show file name editor")]bool showFileNameEditor = false,
                                                  [JournalParameter(Name = "document name")]string initialFileName = null,
                                                  [JournalParameter(Name = "navigation path")]string initialNavigationPath = null,
                                                  bool showProfileAttributes = true,
                                                  [JournalParameter(Name = "parent window")]IntPtr? parentWindowHandle = null,
                                                  bool raiseEvent = true);
    }
}
