/*
 * Keeps the ribbon in step with the add-in's state by invalidating named ribbon controls through
 * the Outlook wrapper, grouped by the ribbon that owns them: main explorer, mail reader or mail
 * compose. The grouped methods reuse the small ones; for example, the main ribbon refresh covers
 * the save buttons and the private access checkbox. Control ids are plain string literals, so each
 * one has to match an id in the ribbon markup exactly, or the call does nothing useful.
 */
using ZentaNor.Client.OutlookAddIn.Interfaces;

namespace ZentaNor.Client.OutlookAddIn.Helpers
{
    /// <inheritdoc cref="IOutlookRibbonControlsInvalidationHelper"/>
    public class OutlookRibbonControlsInvalidationHelper : IOutlookRibbonControlsInvalidationHelper
    {
        /// <summary>
        /// The wrapper receives every invalidation request; it is set once in the constructor.
        /// </summary>
        private IOutlookWrapper outlookWrapper;
        public OutlookRibbonControlsInvalidationHelper(IOutlookWrapper outlookWrapper)
        {
            this.outlookWrapper = outlookWrapper;
        }
        /// <summary>
        /// Refreshes all main ribbon controls that depend on the current selection: save buttons
        /// first, then the workspace and location controls, the ten suggestion slots and the access
        /// checkbox.
        /// </summary>
        public void InvalidateMainRibbon()
        {
            InvalidateSaveButtons();
            outlookWrapper.InvalidateControls(
                "MenuButtonSelectWorkspace", 
                "SplitButtonSuggestiveLocations", 
                "ButtonRecentSuggestiveLocation",
                "ButtonSelectWorkspace", 
                "FileNameEditBox");
            // Suggestion buttons are numbered 1 to 10 inclusive, so each of the ten ids is
            // invalidated whether or not it is currently filled.
            for (int i = 1; i <= 10; i++)
            {
                outlookWrapper.InvalidateControl($"ButtonSuggestiveLocation{i}");
            }
            InvalidatePrivateAccessCheckbox();
        }

        /// <summary>
        /// Refreshes only the file name edit box, for changes that touch the subject alone.
        /// </summary>
        public void InvalidateMainRibbonSubjectField()
        {
            outlookWrapper.InvalidateControl("FileNameEditBox");
        }

        /// <summary>
        /// Covers the plain, simplified and extended-feature save buttons, including the
        /// extended-feature menu item.
        /// </summary>
        public void InvalidateSaveButtons()
        {
            outlookWrapper.InvalidateControls("ButtonSaveToNd", "ButtonSaveToNdSimplified", "ButtonSaveToNdExtendedFeature",
                "ButtonSaveToNdExtendedFeatureMenuItem");
        }

        /// <summary>
        /// Mirror of the main ribbon refresh for the mail reader ribbon, whose ids carry the
        /// MailReader prefix.
        /// </summary>
        public void InvalidateMailReaderRibbon()
        {
            outlookWrapper.InvalidateControls("MailReaderButtonSaveToNd", "MailReaderButtonSaveToNdSimplified",
                "MailReaderButtonSaveToNdExtendedFeature", "MailReaderButtonSaveToNdExtendedFeatureMenuItem",
                "MailReaderMenuButtonSelectWorkspace", "MailReaderSplitButtonSuggestiveLocations",
                "MailReaderButtonRecentSuggestiveLocation",
                "MailReaderButtonSelectWorkspace", "MailReaderFileNameEditBox");
            // Same fixed range of ten suggestion slots, under the MailReader prefix.
            for (int i = 1; i <= 10; i++)
            {
                outlookWrapper.InvalidateControl($"MailReaderButtonSuggestiveLocation{i}");
            }
            InvalidateMailReaderPrivateAccessCheckbox();
        }

        /// <summary>
        /// Refreshes the box that groups the file name field with the access toggle.
        /// </summary>
        public void InvalidateEditSubjectAndAccessTogleButtonBox()
        {
            outlookWrapper.InvalidateControl("FileNameAndAccessToggleButtonBox");
        }

        public void InvalidateMailReaderRibbonSubjectField()
        {
            outlookWrapper.InvalidateControl("MailReaderFileNameEditBox");
        }

        /// <summary>
        /// Refreshes the compose window attachment group together with its attach, edit, zip and
        /// cancel controls.
        /// </summary>
        public void InvalidateMailComposeRibbon()
        {
            outlookWrapper.InvalidateControls("grpObbeTorAttachmentOperations", "ButtonAttachFileFromNd", "MenuAttachFileFromNd",
                "EditAttachmentsObbeTor", "ZipAttachmentsObbeTor", "ManuButtonCancelAttachFileFromNd");
        }

        public void InvalidatePrivateAccessCheckbox()
        {
            outlookWrapper.InvalidateControl("PrivateAccessCheckbox");
        }

        public void InvalidateMailReaderPrivateAccessCheckbox()
        {
            outlookWrapper.InvalidateControl("MailReaderPrivateAccessCheckbox");
        }

        /// <summary>
        /// Invalidates the whole save group by its group id rather than control by control.
        /// </summary>
        public void InvalidateSaveToNdGroup()
        {
            outlookWrapper.InvalidateControl("grpObbeTor");
        }

        public void InvalidateEditAttachmentsButtons()
        {
            outlookWrapper.InvalidateControls("EditAttachmentsObbeTor", "ZipAttachmentsObbeTor");
        }

        public void InvalidateAttachFileButton()
        {
            outlookWrapper.InvalidateControl("ButtonAttachFileFromNd");
        }

        public void InvalidateAttachmentOperationButtons()
        {
            outlookWrapper.InvalidateControls("MenuAttachFileFromNd", "EditAttachmentsObbeTor", "ZipAttachmentsObbeTor",
                "ManuButtonCancelAttachFileFromNd");
        }

        public void InvalidateLoadingLabels()
        {
            outlookWrapper.InvalidateControls("LoadingLabel", "MailReaderLoadingLabel");
        }

        /// <summary>
        /// Refreshes the send-and-file buttons, their group and the compose loading label together.
        /// </summary>
        public void InvalidateSendAndFileGroup()
        {
            outlookWrapper.InvalidateControls("ButtonSendAndFile", "ButtonSendOnly", "grpObbeTorSendAndFile",
                "MailComposeLoadingLabel");
        }

        /// <summary>
        /// Invalidates AttachRecentDocument1 to AttachRecentDocumentN; a count of zero or less
        /// invalidates nothing.
        /// </summary>
        public void InvalidateRecentDocumentsRibbon(int itemsCount)
        {
            for (int i = 1; i <= itemsCount; i++)
            {
                outlookWrapper.InvalidateControl($"AttachRecentDocument{i}");
            }
        }
    }
}
