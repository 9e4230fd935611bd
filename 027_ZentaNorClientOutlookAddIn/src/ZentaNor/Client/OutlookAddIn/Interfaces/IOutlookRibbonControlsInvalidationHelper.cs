/*
 * Invalidates named sets of ribbon controls, with one method per ribbon, group or control set.
 * InvalidateRecentDocumentsRibbon is the only one that takes an argument: the number of
 * recent-document items.
 */
namespace ZentaNor.Client.OutlookAddIn.Interfaces
{
	public interface IOutlookRibbonControlsInvalidationHelper
	{
		void InvalidateMainRibbon();

		void InvalidateMainRibbonSubjectField();

		void InvalidateSaveButtons();

		void InvalidateMailReaderRibbon();

		void InvalidateEditSubjectAndAccessTogleButtonBox();

		void InvalidateMailReaderRibbonSubjectField();

		void InvalidateMailComposeRibbon();

		void InvalidatePrivateAccessCheckbox();

		void InvalidateMailReaderPrivateAccessCheckbox();

		void InvalidateSaveToNdGroup();

		void InvalidateEditAttachmentsButtons();

		void InvalidateAttachFileButton();

		void InvalidateAttachmentOperationButtons();

		void InvalidateLoadingLabels();

		void InvalidateSendAndFileGroup();

		void InvalidateRecentDocumentsRibbon(int itemsCount);
	}
}
