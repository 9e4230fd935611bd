/*
 * Maps one legacy Docs row to a new-model Document with one official DocumentVersion. It loads the
 * row's XML profile through LegacyProfileHelper. It then copies profile fields, file facts read
 * from disk, and the optional email and custom attributes. A null result means the profile could
 * not be loaded or the content file it names is absent, so callers must handle null.
 */
namespace ZentaNor.LDService.Persistence
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models;
    using ZentaNor.LDService.Persistence.LegacyStorageContext;
    using ZentaNor.LDService.Persistence.LegacyStorageContext.XmlProfile;

    public static class LegacyDocumentConverter
    {
        public static Document Convert(LegacyStorageContext.Doc legacyDocument)
        {
            var legacy = LegacyProfileHelper.LoadXmlProfile(legacyDocument);
            // The profile loader already returns null for a missing or unparseable profile; this
            // file check keeps FileInfo below from failing on a missing content file.
            if (legacy == null || !File.Exists(legacy.FilePath))
            {
                return null;
            }

            // The version number is the profile's VER, size and last-write time come from the file
            // at conversion time, and ModifiedUtc comes from SERVERMOD rather than MODIFIED.
            var documentVersion = new DocumentVersion
                {
                    VersionNumber = legacy.Profile.Version,
                    CreatedFrom = 0,
                    IsOfficial = true,
                    IsLocked = false, // Not supported by memory profiles.
                    FilePath = legacy.FilePath,
                    FileSize = new FileInfo(legacy.FilePath).Length,
                    FileLastWriteTimeUtc = File.GetLastWriteTimeUtc(legacy.FilePath),
                    Name = null,
                    Extension = legacy.Extension,
                    Description = null, // Not supported by memory profiles.
                    CreatedByGuid = null,
                    CreatedBy = null, // Not supported by memory profiles.
                    CreatedUtc = legacy.CreatedUtc,
                    ModifiedByGuid = null,
                    ModifiedBy = null, // Not supported by memory profiles.
                    ModifiedUtc = legacy.LastSavedUtc,
                };

            // Requires at least one containing cabinet and keeps only the first one's GUID;
            // OfficialVersion equals the single version's number, so that version is the official
            // one.
            var document = new Document
            {
                DocumentId = legacy.Profile.Id,
                CabinetId = legacy.Profile.ContainingCabinets.First().Guid,
                EnvelopeId = legacy.EnvelopeId,
                ModificationNumber = legacy.Document.modNum,
                Name = legacy.Profile.Name,
                VersionsCount = 0,
                OfficialVersion = legacy.Profile.Version,
                CreatedByGuid = legacy.Profile.CreatedByGuid,
                CreatedBy = null, // Not supported by memory profiles.
                CreatedUtc = legacy.CreatedUtc,
                ModifiedByGuid = legacy.Profile.ModifiedByGuid,
                ModifiedBy = null, // Not supported by memory profiles.
                ModifiedUtc = legacy.ModifiedUtc,
                Versions = new List<DocumentVersion> { documentVersion },
                CustomProfileAttributes = new List<CustomProfileAttribute>()
            };

            // EmailProfile stays unset when the profile has no EMAIL element.
            if (legacy.Profile.Email != null)
            {
                document.EmailProfile = new EmailProfileAttribute
                {
                    EmailId = null, // Not supported by memory profiles.
                    From = legacy.Profile.Email.From,
                    To = legacy.Profile.Email.To,
                    Cc = legacy.Profile.Email.Cc,
                    Subject = null, // Not supported by memory profiles.
                };
            }

            // Each custom element collected during parsing becomes an attribute whose definition
            // carries only its decoded name, e.g. key "Project Code" with the element's text.
            foreach (var kvp in legacy.Profile.CustomAttributes)
            {
                document.CustomProfileAttributes.Add(
                    new CustomProfileAttribute
                    {
                        Value = kvp.Value,
                        Definition = new ProfileAttributeDefinition
                        {
                            Name = kvp.Key,
                        }
                    });
            }

            return document;
        }
    }
}
