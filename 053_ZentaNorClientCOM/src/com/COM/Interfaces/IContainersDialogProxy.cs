/*
 * Declares the managed-side counterpart of IContainersDialog. It has the same two result events,
 * the authorization setter, both Show methods and both result accessors, but the parent window is
 * a nullable IntPtr rather than an object. The two Show methods carry JournalMethod, and some of
 * their parameters carry JournalParameter names.
 */
using System;
using ZentaNor.Client.COM.Helpers;

namespace ZentaNor.Client.COM.Interfaces
{
    public interface IContainersDialogProxy
    {
        event ContainerSelectionResultEventHandler ContainerSelectionResultEvent;

        event AddFavoriteWorkspaceResultEventHandler AddFavoriteWorkspaceResultEvent;

        void SetAuthorizationContext(IAuthorizationContext context);

        /// <summary>
        /// Only cabinetId, initialNavigationPath and parentWindowHandle are named for
        /// JournalParameter; the title, caption, attributes, showProfileAttributes and raiseEvent
        /// carry no such attribute.
        /// </summary>
        [JournalMethod]
        void ShowContainerSelectionDialog(string dialogTitle, string selectButtonCaption,
                                                 [JournalParameter(Name = "cabinet")]string cabinetId = null,
                                                 IProfileAttributesCollection attributes = null,
                                                 [JournalParameter(Name = "navigation path")]string initialNavigationPath = null,
                                                 bool showProfileAttributes = true,
                                                 [JournalParameter(Name = "parent window")]IntPtr? parentWindowHandle = null,
                                                 bool raiseEvent = true);

        [JournalMethod]
        void ShowAddFavoriteWorkspaceDialog([JournalParameter(Name = "cabinet")]string cabinetID,
                                                [JournalParameter(Name = "parent window")]IntPtr? parentWindowHandle = null,
                                                bool raiseEvent = true);

        /// <summary>
        /// Unlike the Show methods, the two result accessors have no JournalMethod attribute.
        /// </summary>
        IAddFavoriteWorkspaceResult CheckAddFavoriteWorkspaceResult();

        IContainerSelectionResult CheckContainerSelectionResult();
    }
}
