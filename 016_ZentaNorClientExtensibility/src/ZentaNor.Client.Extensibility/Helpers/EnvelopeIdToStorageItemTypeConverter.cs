/*
 * Maps a container envelope id to a storage item type by testing marker strings in a fixed order:
 * the cabinet marker at the start, then the folder and workspace markers anywhere in the id, with
 * SubWorkspace as the fallback.
 */
using System;
using ZentaNor.Client.Common.Contracts.Models;

namespace ZentaNor.Client.Extensibility.Helpers
{
	public static class EnvelopeIdToStorageItemTypeConverter
	{
		private const string CabinetDistinguisher = "NG";
		private const string FolderDistinguisher = "^F";
		private const string WorkspaceDistinguisher = "^W";

		public static StorageItemType GetStorageItemType(string containerEnvelopeId)
		{
			if (string.IsNullOrWhiteSpace(containerEnvelopeId))
				throw new ArgumentException("Envelope id cannot be null, empty or consist only white-space characters");

			if (containerEnvelopeId.StartsWith(CabinetDistinguisher))
				return StorageItemType.Cabinet;

			// An id holding both the folder and workspace markers is classed as Folder because
			// this check runs first.
			if (containerEnvelopeId.Contains(FolderDistinguisher))
				return StorageItemType.Folder;

			if (containerEnvelopeId.Contains(WorkspaceDistinguisher))
				return StorageItemType.Workspace;

			return StorageItemType.SubWorkspace;
		}
	}
}
