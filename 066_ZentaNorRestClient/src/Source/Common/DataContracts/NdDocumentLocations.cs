/*
 * Where a document lives: its id, its cabinet id and name, its envelope path and host, and
 * workspace and folder details. Single workspace name, URL and net binder name fields sit next to
 * workspaceList and folderList, whose entries each hold a name and a URL.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Client.DTO
{

    [DataContract]
    public class NdDocumentLocations
    {

        [DataMember(Name = "docId")]
        public string DocumentId { get; set; }

        [DataMember(Name = "cabGuid")]
        public string CabinetId { get; set; }

        [DataMember(Name = "cabName")]
        public string CabinetName { get; set; }

        [DataMember(Name = "envPath")]
        public string EnvelopeUrl { get; set; }

        [DataMember(Name = "hostName")]
        public string HostName { get; set; }

        /// <summary>
        /// wsNotCreated is a plain bool, so it reads as false when absent from the payload.
        /// </summary>
        [DataMember(Name = "wsNotCreated")]
        public bool WorkspaceNotCreated { get; set; }

        /// <summary>
        /// These three wire names start with a capital letter while the rest are camel-case; they
        /// must match the JSON exactly.
        /// </summary>
        [DataMember(Name = "WorkspaceName")]
        public string WorkspaceName { get; set; }

        [DataMember(Name = "WorkspaceUrl")]
        public string WorkspaceUrl { get; set; }

        [DataMember(Name = "NetBinderName")]
        public string NetBinderName { get; set; }

        [DataMember(Name = "workspaceList")]
        public List<NdWorkspaceLocation> WorkspaceList { get; set; }

        [DataMember(Name = "folderList")]
        public List<NdFolderLocation> FolderList { get; set; }
    }
}
