using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Contracts.Models.V1
{
    /// <summary>
    /// Member names are case-sensitive JSON keys, so renaming a Name changes the wire format.
    /// </summary>
    [DataContract]
    public class NdDocumentLocations
    {
        /// <remarks>
        /// This might be a string "in workspace" or similar. It is not documented
        /// and is used only for display purposes, most of times it is null.
        /// </remarks>
        [DataMember(Name = "docId")]
        public string DocumentId { get; set; }

        [DataMember(Name = "cabGuid")]
        public string CabinetId { get; set; }

        [DataMember(Name = "cabName")]
        public string CabinetName { get; set; }

        [DataMember(Name = "envPath")]
        public string EnvelopeUrl { get; set; }

        /// <summary>
        /// This will show the region of the document, us or eu.
        /// </summary>
        [DataMember(Name = "hostName")]
        public string HostName { get; set; }

        /// <summary>
        /// If the Document is inside workspace but workspace has not been created yet, this value will be true.
        /// </summary>
        [DataMember(Name = "wsNotCreated")]
        public bool WorkspaceNotCreated { get; set; }

        /// <summary>
        /// The name of the Netvelope that is hosting the document. If the value is (in workspace),
        /// It is not yet filed and the WorkspaceName will be null.
        /// </summary>
        [DataMember(Name = "WorkspaceName")]
        public string WorkspaceName { get; set; }

        /// <summary>
        /// This value will show the Local address of the hosting Netvelope.
        /// </summary>
        [DataMember(Name = "WorkspaceUrl")]
        public string WorkspaceUrl { get; set; }

        /// <summary>
        /// WorkspaceName, WorkspaceUrl and NetBinderName use capitalised JSON keys, unlike the
        /// other members. Converting them to camel case would break matching with existing
        /// payloads.
        /// </summary>
        [DataMember(Name = "NetBinderName")]
        public string NetBinderName { get; set; }

        [DataMember(Name = "workspaceList")]
        public List<NdWorkspaceLocation> WorkspaceList { get; set; }

        [DataMember(Name = "folderList")]
        public List<NdFolderLocation> FolderList { get; set; }
    }
}
