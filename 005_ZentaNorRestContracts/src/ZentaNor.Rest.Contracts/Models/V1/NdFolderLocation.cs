using System.Runtime.Serialization;

namespace ZentaNor.Rest.Contracts.Models.V1
{
    /// <summary>
    /// Only set when the door the document or wokspace is filed in is a netfolder.
    ///
    /// Folder of 3 - folderList folder sub-element
    /// The first set is the "Folder of 3" that any document resides.
    /// A document can be filed in multiple folders of 3...not just one.
    /// </summary>
    [DataContract]
    public class NdFolderLocation
    {
        /// <summary>
        /// This field contains the name of the Folder.
        /// </summary>
        [DataMember(Name = "folderName")]
        public string Name { get; set; }

        /// <summary>
        /// This field contains the folder URL .
        /// </summary>
        [DataMember(Name = "folderUrl")]
        public string Url { get; set; }
    }
}
