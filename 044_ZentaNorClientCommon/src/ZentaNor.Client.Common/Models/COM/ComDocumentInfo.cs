/*
 * Data-contract snapshot of a document's identity, version, file name, modification time, cabinet,
 * creator and profile attributes. It is built either from explicit values or from a
 * DocumentEchoInfo. The first path converts each ProfileAttribute through ProfileAttributeHelper,
 * and the second parses the attributes from a textual representation.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ZentaNor.Client.COM.Models;
using ZentaNor.Client.Common.Helpers;

namespace ZentaNor.Client.Common.Models.COM
{
    [DataContract]
    public class ComDocumentInfo
    {
        public ComDocumentInfo(string identifier, int version, string fileName, System.DateTime lastModified, string cabinet, string createdBy, IList<ProfileAttribute> attributes)
        {
            Identifier = identifier;
            Version = version;
            FileName = fileName;
            LastModified = lastModified;
            Cabinet = cabinet;
            CreatedBy = createdBy;
            // The collection is created even when attributes is null, so this constructor never
            // leaves ProfileAttributes null.
            ProfileAttributes = new NdProfileAttributesCollection();
            if (attributes != null)
            {
                foreach (var profileAttribute in attributes)
                {
                    ProfileAttributes.Add(ProfileAttributeHelper.FromProfileAttribute(profileAttribute));
                }
            }
        }

        /// <summary>
        /// Identifier, file name, cabinet and attributes come from the nested NdDocumentEchoInfo,
        /// while version, modified time and creator come from echoInfo itself.
        /// </summary>
        public ComDocumentInfo(DocumentEchoInfo echoInfo)
        {
            // A null echoInfo leaves every property at its default, including a null
            // ProfileAttributes, unlike the other constructor.
            if (echoInfo != null)
            {
                Identifier = echoInfo.NdDocumentEchoInfo.Identifier;
                Version = echoInfo.Version;
                FileName = echoInfo.NdDocumentEchoInfo.FileName;
                LastModified = echoInfo.Modified;
                Cabinet = echoInfo.NdDocumentEchoInfo.Cabinet;
                CreatedBy = echoInfo.CreatedBy;
                ProfileAttributes = new NdProfileAttributesCollection();
                ProfileAttributes.InitializeFromTextualRepresentation(echoInfo.NdDocumentEchoInfo.ProfileAttributes);
            }
        }

        /// <summary>
        /// Only members marked DataMember take part in data-contract serialization.
        /// </summary>
        [DataMember]
        public string Identifier { get; set; }

        [DataMember]
        public string Cabinet { get; set; }

        [DataMember]
        public int Version { get; set; }

        [DataMember]
        public string FileName { get; set; }

        [DataMember]
        public System.DateTime LastModified { get; set; }

        [DataMember]
        public string CreatedBy {get; set;}

        [DataMember]
        public NdProfileAttributesCollection ProfileAttributes { get; set; }
    }
}
