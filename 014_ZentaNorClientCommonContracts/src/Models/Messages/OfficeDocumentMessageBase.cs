/*
 * Abstract base for messages that carry one IDocument reference, settable by any caller.
 */
using ZentaNor.Client.Common.Contracts.Interfaces;

namespace ZentaNor.Client.Common.Contracts.Models.Messages {
	public abstract class OfficeDocumentMessageBase {
		public IDocument Document { get; set; }
	}
}
