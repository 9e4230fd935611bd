using System;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models.Enums;

namespace ZentaNor.LDService.SyncService.Jobs.Helpers
{
    public static class ProfileAttributeDefinitionStubs
    {
        /// <summary>
        /// A definition for an attribute that a document has and the repository's definitions do not have yet: it keeps
        /// the document's values until the cabinet's profile attributes are synchronized and fill it in.
        /// </summary>
        public static ProfileAttributeDefinition GetProfileAttributeDefinitionStub(this BaseServiceJob job, string repositoryId, int attributeId)
        {
            return new ProfileAttributeDefinition
            {
                RepositoryId = repositoryId,
                AttributeId = attributeId,
                Name = string.Empty,
                Type = ProfileAttributeType.Text,
                UpdatedUtc = DateTime.UtcNow
            };
        }
    }
}
