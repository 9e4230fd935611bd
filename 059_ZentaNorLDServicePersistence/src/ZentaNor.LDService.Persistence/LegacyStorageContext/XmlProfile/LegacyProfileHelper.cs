/*
 * Loads the XML profile file named by a Docs row into a LegacyDocument. Standard elements bind
 * through XmlSerializer. Elements whose names start with "ca" reach the unknown-element handler
 * instead and are stored as custom attributes. A missing file or a parse failure is logged against
 * the document ID and reported as a null result.
 */
namespace ZentaNor.LDService.Persistence.LegacyStorageContext.XmlProfile
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Xml.Serialization;

    using ZentaNor.LDService.Common;
    using ZentaNor.LDService.Common.Logger;

    using NLog;

    /// <summary>
    /// Xml profile works remains similar to Memory and local profile.
    /// </summary>
    internal static class LegacyProfileHelper
    {
        private static readonly ILogger logger = LoggerProvider.Default.SyncService;

        public static LegacyDocument LoadXmlProfile(Doc document)
        {
            if (!File.Exists(document.profile))
            {
                logger.Log(null, document.docID, LogLevel.Warn, "Profile file does not exist: '" + document.profile + "'.");
                return null;
            }

            var serializer = new XmlSerializer(typeof(EchoDocs));
            // The handler must be attached before Deserialize so that custom elements are captured
            // into each EchoDoc.
            serializer.UnknownElement += XmlSerializerUnknownElement;

            LegacyDocument result;
            try
            {
                EchoDoc legacyProfile;

                // ReadWrite sharing lets the file be opened while another process holds it open
                // for writing.
                using (var stream = new FileStream(document.profile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    var legacyProfiles = (EchoDocs)serializer.Deserialize(stream);
                    legacyProfile = legacyProfiles.Profiles.FirstOrDefault();
                }

                // Any exception here is caught below, including one from an empty profile list or
                // a duplicate custom key.
                result = new LegacyDocument(document, legacyProfile);
            }
            catch (Exception e)
            {
                logger.Log(null, document.docID, LogLevel.Warn, e, "Unable to parse XML profile: '" + document.profile + "'.");
                return null;
            }

            logger.Log(null, document.docID, LogLevel.Debug, "XML profile is parsed and loaded: '" + document.profile + "'.");
            return result;
        }

        private static void XmlSerializerUnknownElement(object sender, XmlElementEventArgs e)
        {
            if (!e.Element.Name.StartsWith("ca"))
            {
                return;
            }

            var legacyProfile = e.ObjectBeingDeserialized as EchoDoc;

            if (legacyProfile != null)
            {
                // Strips the "ca" prefix, so element caProject_Code yields key "Project Code".
                var key = e.Element.Name.Substring(2);
                key = key.Replace('_', ' '); // Legacy custom elements were encoded '_' to represent ' '. 
                legacyProfile.CustomAttributes.Add(key, e.Element.InnerText);
            }
        }
    }
}
