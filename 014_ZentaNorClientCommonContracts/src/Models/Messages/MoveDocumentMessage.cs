/*
 * Mutable message with old and new file names and a Handled flag that a receiver can set.
 */
namespace ZentaNor.Client.Common.Contracts.Models.Messages {
	public class MoveDocumentMessage {
		public string LocalFileName { get; set; }
		public string NewFileName { get; set; }
		public bool Handled { get; set; }
	}
}
