/*
 * Message whose only payload is a user id string, settable after construction.
 */
namespace ZentaNor.Client.Common.Contracts.Models.Messages.DocumentImport {
	public class DocumentImportServiceResumed {
		public string UserId { get; set; }
	}
}
