/*
 * Holds the choices for saving an opened document as a new version: description, name, official
 * and sub-version flags, and whether the name was confirmed. The public data-member fields
 * serialize as a data contract. The constructor sets all five fields, and the class has no
 * parameterless constructor.
 */
namespace ZentaNor.Client.Common.Contracts.Models.ObtainDocument
{
    using System.Runtime.Serialization;

    [DataContract]
    public class OpenAsNewVersionInfo
    {
        [DataMember]
        public string VersionDescription;

        [DataMember]
        public string VersionName;

        [DataMember]
        public bool IsOfficial;

        [DataMember]
        public bool IsSubVersion;

        [DataMember]
        public bool IsVersionNameConfirmed;

        public OpenAsNewVersionInfo(
            string versionDescription,
            string versionName,
            bool isOfficial,
            bool isSubVersion,
            bool isVersionNameConfirmed)
        {
            this.VersionDescription = versionDescription;
            this.VersionName = versionName;
            this.IsOfficial = isOfficial;
            this.IsSubVersion = isSubVersion;
            this.IsVersionNameConfirmed = isVersionNameConfirmed;
        }
    }
}
