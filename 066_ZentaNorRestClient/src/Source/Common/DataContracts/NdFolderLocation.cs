/*
 * Folder name and URL, read from folderName and folderUrl; one entry of a document's folder list.
 */
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Client.DTO
{
    [DataContract]
    public class NdFolderLocation
    {
        [DataMember(Name = "folderName")]
        public string Name { get; set; }

        [DataMember(Name = "folderUrl")]
        public string Url { get; set; }
    }
}
