/*
 * Plain data carrier with no logic: the user's identity strings, an option flags value and a list
 * of groups, all with public setters so the object can be filled property by property.
 */
using System.Collections.Generic;
using ZentaNor.Rest.Contracts.Enums.V2;

namespace ZentaNor.Rest.Contracts.Models.V2
{
    /// <summary>The signed-in user, as the membership call returns it.</summary>
    public class UserModel
    {
        public string Guid { get; set; }

        public string Email { get; set; }

        public string FirstName { get; set; }

        public string Initial { get; set; }

        public string LastName { get; set; }

        public UserOptionsFlags UserOptions { get; set; }

        public IList<UserGroup> Groups { get; set; }
    }
}
