/*
 * Mutable bag of save settings: target cabinet, profile attributes, path and file name, container
 * id and extension, and document id. Flags control the save-as dialog, official versions and local
 * browsing.
 */
using ZentaNor.Client.COM.Models;

namespace ZentaNor.Client.Common.Contracts.Models.Messages {
	public class SaveDocumentMessage {
		public string Cabinet { get; set; }
		public NdProfileAttributesCollection Attributes { get; set; }
		public string Path { get; set; }
		public string FileName { get; set; }
		public string ContainerId { get; set; }
		public string ContainerExtension { get; set; }
		public bool ForceShowSaveAsDialog { get; set; }
		public string DocumentId { get; set; }
		public bool IsOfficialVersion { get; set; }
		public bool ShowBrowseLocal { get; set; }
	}
}
