/*
 * Stores a refresh token under a client key, which serves as the document id.
 */
using LiteDB;

namespace ZentaNor.Client.Dal.Entities
{
    public class AuthenticationDataEntity
    {
        [BsonId]
        public string ClientKey { get; set; }

        public string RefreshToken { get; set; }
    }
}
