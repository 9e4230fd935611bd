/*
 * Holds a serializable snapshot of a document's identity, cabinet, version, local file location,
 * modification time, creator and profile attributes. It is filled by one of two Initialize
 * overloads. The attribute-list overload always replaces ProfileAttributes, even for null input.
 * The echo-info overload does nothing at all when given null.
 */
namespace ZentaNor.Client.Common.Contracts.Models.COM
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using Client.COM.Models;
    using ProfileAttribute = ZentaNor.Client.Common.Contracts.Models.ProfileAttribute;

    [DataContract]
    public class ComDocumentInfo
    {
        public ComDocumentInfo()
        {
        }

        /// <summary>
        /// Converts each attribute through ProfileAttributeHelper into the new collection. A null
        /// list leaves ProfileAttributes empty rather than null.
        /// </summary>
        public void Initialize(IList<ProfileAttribute> attributes)
        {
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
        /// Identifier, file name, cabinet and attributes come from the nested NdDocumentEchoInfo.
        /// Version, local path, modified time and creator come from the outer object.
        /// </summary>
        public void Initialize(DocumentEchoInfo echoInfo)
        {
            if (echoInfo != null)
            {
                Identifier = echoInfo.NdDocumentEchoInfo.Identifier;
                Version = echoInfo.Version;
                FileName = echoInfo.NdDocumentEchoInfo.FileName;
                FilePath = echoInfo.LocalFileName;
                LastModified = echoInfo.Modified;
                Cabinet = echoInfo.NdDocumentEchoInfo.Cabinet;
                CreatedBy = echoInfo.CreatedBy;
                ProfileAttributes = new NdProfileAttributesCollection();
                // Attributes arrive in textual form and are parsed by the collection itself.
                ProfileAttributes.InitializeFromTextualRepresentation(echoInfo.NdDocumentEchoInfo.ProfileAttributes);
            }
        }

        [DataMember]
        public string Identifier { get; set; }

        [DataMember]
        public string Cabinet { get; set; }

        [DataMember]
        public int Version { get; set; }

        [DataMember]
        public string FileName { get; set; }

        [DataMember]
        public string FilePath { get; set; }

        [DataMember]
        public DateTime LastModified { get; set; }

        [DataMember]
        public string CreatedBy { get; set; }

        [DataMember]
        public NdProfileAttributesCollection ProfileAttributes { get; set; }
    }
}
