/*
 * Holds a cabinet's settings as public fields rather than properties, which the data contract
 * serializer reads and writes just the same, each bound to the key named in its attribute. The
 * email settings key is written with a capital E, unlike the others, and is matched exactly as
 * written.
 */
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Client.DTO
{
    [DataContract]
    public class NdCabinetSettings
    {
        [DataMember(Name = "archivalCabinet")]
        public bool ArchivalCabinet;

        [DataMember(Name = "allowExternalCreate")]
        public bool AllowExternalCreate;

        /// <summary>
        /// AllowTopLevelFolderCreate, AllowDocDelete, AllowIncomingEmail, DesignateOfficialVersion
        /// and StoreDocumentCompares are typed string, not bool, so their payload values are kept
        /// as text.
        /// </summary>
        [DataMember(Name = "allowTopLevelFolderCreate")]
        public string AllowTopLevelFolderCreate;

        [DataMember(Name = "allowDocDelete")]
        public string AllowDocDelete;

        [DataMember(Name = "allowIncomingEmail")]
        public string AllowIncomingEmail;

        [DataMember(Name = "inheritFolderACLs")]
        public bool InheritFolderACLs;

        [DataMember(Name = "forceFoldering")]
        public bool ForceFoldering;

        [DataMember(Name = "allowFileInWorkspaces")]
        public bool AllowFileInWorkspaces;

        [DataMember(Name = "editAllVersions")]
        public bool EditAllVersions;

        [DataMember(Name = "designateOfficialVersion")]
        public string DesignateOfficialVersion;

        [DataMember(Name = "storeDocumentCompares")]
        public string StoreDocumentCompares;

        /// <summary>
        /// Gets the cabinet level email settings - i.e how should emails be saved on incoming email, what attributes to use...
        /// </summary>
        [DataMember(Name = "EmailSettings")]
        public NdEmailSettings EmailSettings;
    }
}
