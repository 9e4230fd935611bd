/*
 * Maps a file extension to a document type. The four special extensions pick folder, saved search,
 * workspace or filter; anything else, null included, is a plain file.
 */
using ZentaNor.Rest.Client.Enums;
using NdDocumentType = ZentaNor.Rest.Contracts.Enums.V1.NdDocumentType;

namespace ZentaNor.Rest.Client.Helpers
{
    public static class NdDocumentTypeHelper
    {
        public const string ND_FOLDER_EXTENSION = "ndfld";
        public const string ND_FILTER_EXTENSION = "ndflt";
        public const string ND_WORKSPACE_EXTENSION = "ndws";
        public const string ND_SAVED_SEARCH_EXTENSION = "ndsq";

        public static NdDocumentType GetDocumentType(string extension)
        {
            // Null becomes empty and the text is lowercased, so NDFLD matches folder. The
            // extension is expected without a leading dot, because .ndfld falls through to File.
            switch ((extension ?? string.Empty).ToLower())
            {
                case ND_FOLDER_EXTENSION:
                    return NdDocumentType.Folder;
                case ND_SAVED_SEARCH_EXTENSION:
                    return NdDocumentType.SavedSearch;
                case ND_WORKSPACE_EXTENSION:
                    return NdDocumentType.Workspace;
                case ND_FILTER_EXTENSION:
                    return NdDocumentType.Filter;
                default:
                    return NdDocumentType.File;
            }
        }
    }
}
