/*
 * Import settings on top of IBaseSettings: an on switch, flags for empty folders and closed
 * attributes, and four integer limits on sessions and items.
 */
namespace ZentaNor.Client.Common.Contracts.Interfaces
{
	public interface IDocumentImportSettings : IBaseSettings
	{
		bool DocumentImportEnabled { get; set; }

		bool DocumentImportAllowEmptyFolders { get; set; }

		int DocumentImportMaxSessionItems { get; set; }

		int DocumentImportMaxQueuedSessions { get; set; }

		int DocumentImportMaxQueuedSessionRootItems { get; set; }

		int DocumentImportMaxQueuedSessionItems { get; set; }

		bool AllowImportToClosedAttributes { get; set; }
	}
}
