/*
 * Links saved emails with their saved attachments from a batch of save data.
 */
using ZentaNor.Client.OutlookAddIn.Helpers;
using System.Collections.Generic;

namespace ZentaNor.Client.OutlookAddIn.Interfaces
{
	public interface IDocumentLinkingHelper
	{
		void LinkSavedEmailsAndAttachments(List<DocumentSaveData> documentsSaveData);
	}
}
