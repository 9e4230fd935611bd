/*
 * Wraps one Outlook Inspector with a Guid identity and its attachments container. It holds
 * per-window filing state such as the subject and suggested locations. It raises InspectorClosed.
 */
using Microsoft.Office.Interop.Outlook;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.OutlookAddIn.Interfaces;
using System;
using System.Collections.Generic;

namespace ZentaNor.Client.OutlookAddIn.InspectorWrappers
{
	public interface IInspectorWrapper
	{
		event EventHandler<WrapperEventArgs> InspectorClosed;

		Inspector Inspector { get; }

		IAttachmentsContainer AttachmentsContainer { get; }

		Guid Id { get; }

		void CallOutlookSend();

		string SuggestiveLocationEmail { get; set; }

		string EmailSubject { get; set; }

	    List<RecentLocationStorageInfo> SuggestiveLocations { get; set; }
	}
}
