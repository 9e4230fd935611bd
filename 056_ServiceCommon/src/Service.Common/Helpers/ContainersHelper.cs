/*
 * Constants for the five container file extensions (no leading dot) and the envelope suffixes for
 * folders, workspaces and collaboration spaces. NdContainerExtensions gathers all five extensions
 * for membership checks; the envelope parts are not in it.
 */
using EnsureThat;

namespace ZentaNor.LDService.Common.Helpers
{
    public static class ContainersHelper
    {
        public const string NdFolderExtension = "ndfld";
        public const string NdWorkspaceExtension = "ndws";
        public const string NdSavedSearchExtension = "ndsq";
        public const string NdFilterExtension = "ndflt";
        public const string NdCollaborationSpaceExtension = "ndcs";

        public const string NdFolderEnvelopePart = ":^F";
        public const string NdWorkspaceEnvelopePart = ":^W";
        public const string NdCollaborationSpaceEnvelopePart = ":^C";

        public static readonly string[] NdContainerExtensions =
        {
            NdFolderExtension,
            NdWorkspaceExtension,
            NdSavedSearchExtension,
            NdFilterExtension,
            NdCollaborationSpaceExtension
        };
    }
}
