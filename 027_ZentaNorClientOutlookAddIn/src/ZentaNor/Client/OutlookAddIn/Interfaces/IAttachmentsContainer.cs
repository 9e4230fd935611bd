/*
 * Gives access to an Outlook item and its mail editor, and attaches and detaches files. It also
 * returns an IDisposable scope for restoring the cursor position.
 */
using Microsoft.Office.Interop.Outlook;
using System;

namespace ZentaNor.Client.OutlookAddIn.Interfaces
{
	public interface IAttachmentsContainer : IDisposable
	{
		object OutlookItem { get; }

		object MailEditor { get; }

		bool TryAttachDocument(string fileName, string localFileName);

		void DetachDocument(int attachmentIndex);

		IDisposable CreateRestoreCursorPositionScope();

		OlBodyFormat GetMailItemBodyFomat();
	}
}
