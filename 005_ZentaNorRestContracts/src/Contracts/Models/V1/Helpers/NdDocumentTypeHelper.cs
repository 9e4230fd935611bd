/*
 * Maps a file extension to an NdDocumentType. The five extension constants select Folder,
 * SavedSearch, Workspace, Filter or CollaborationSpace, and any other text, including null, is
 * treated as a plain File.
 */
using ZentaNor.Rest.Contracts.Enums.V1;
using System;

namespace ZentaNor.Rest.Contracts.Models.V1.Helpers
{
    public static class NdDocumentTypeHelper
    {
        public const string NdFolderExtension = "ndfld";
        public const string NdFilterExtension = "ndflt";
        public const string NdWorkspaceExtension = "ndws";
        public const string NdSavedSearchExtension = "ndsq";
        public const string NdCollaborationSpaceExtension = "ndcs";

        public static NdDocumentType GetDocumentType(string extension)
        {
            // Null becomes an empty string so ToLower cannot throw, and lowering makes the match
            // case-insensitive: "NDWS" gives Workspace, while null or "" fall through to File.
            switch ((extension ?? string.Empty).ToLower())
            {
                case NdFolderExtension:
                    return NdDocumentType.Folder;
                case NdSavedSearchExtension:
                    return NdDocumentType.SavedSearch;
                case NdWorkspaceExtension:
                    return NdDocumentType.Workspace;
                case NdFilterExtension:
                    return NdDocumentType.Filter;
                case NdCollaborationSpaceExtension:
                    return NdDocumentType.CollaborationSpace;
                default:
                    return NdDocumentType.File;
            }
        }
    }
}
