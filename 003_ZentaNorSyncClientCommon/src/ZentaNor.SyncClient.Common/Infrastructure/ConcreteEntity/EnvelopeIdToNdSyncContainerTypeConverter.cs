/*
 * Classifies a container envelope id into an NdSyncContainerType by its text. Two prefixes are
 * tested first, then three markers anywhere in the id, and an id that matches none of them is
 * treated as a filter. IsRepository reuses the same classification.
 */
using System;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity
{
    public class EnvelopeIdToNdSyncContainerTypeConverter : IEnvelopeIdToNdSyncContainerTypeConverter
    {
        private const string RepositoryDistinguisher = "CA";
        private const string CabinetDistinguisher = "NG";
        private const string FolderDistinguisher = "^F";
        private const string WorkspaceDistinguisher = "^W";
        private const string CollaborationSpaceDistinguisher = "^C";

        /// <summary>
        /// The order of the checks decides ties. An id starting with CA is a repository even if it
        /// also contains ^F. An id containing both ^W and ^F is a workspace, because workspace is
        /// tested before collaboration space and folder.
        /// </summary>
        public NdSyncContainerType GetNdSyncContainerType(string containerEnvelopeId)
        {
            if (string.IsNullOrWhiteSpace(containerEnvelopeId))
            {
                // Null, empty and white-space ids are rejected rather than falling through to
                // Filter.
                throw new ArgumentException("Envelope id cannot be null, empty or consist only white-space characters");
            }

            if (containerEnvelopeId.StartsWith(EnvelopeIdToNdSyncContainerTypeConverter.RepositoryDistinguisher))
            {
                return NdSyncContainerType.Repository;
            }

            if (containerEnvelopeId.StartsWith(EnvelopeIdToNdSyncContainerTypeConverter.CabinetDistinguisher))
            {
                return NdSyncContainerType.Cabinet;
            }

            if (containerEnvelopeId.Contains(EnvelopeIdToNdSyncContainerTypeConverter.WorkspaceDistinguisher))
            {
                return NdSyncContainerType.Workspace;
            }

            if (containerEnvelopeId.Contains(EnvelopeIdToNdSyncContainerTypeConverter.CollaborationSpaceDistinguisher))
            { 
                return NdSyncContainerType.CollaborationSpace;
            }

            if (containerEnvelopeId.Contains(EnvelopeIdToNdSyncContainerTypeConverter.FolderDistinguisher))
            {
                return NdSyncContainerType.Folder;
            }

            // return Filter as the last resort
            return NdSyncContainerType.Filter;
        }

        public bool IsRepository(string containerEnvelopeId)
        {
            // Throws the same ArgumentException for a blank id.
            var type = GetNdSyncContainerType(containerEnvelopeId);

            return type == NdSyncContainerType.Repository;
        }
    }
}
