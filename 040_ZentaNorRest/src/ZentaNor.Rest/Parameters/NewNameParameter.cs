/*
 * Sends a rename as the "standardAttributes" parameter, whose value is a one-entry dictionary
 * keyed "name".
 */
using System.Collections.Generic;
using ZentaNor.Rest.Infrastructure.RequestParameters;

namespace ZentaNor.Rest.V1.Parameters
{
    public class NewNameParameter: RequestParameter<Dictionary<string, string>>
    {
        public NewNameParameter() 
            : base("standardAttributes", default, false) {}
        
        /// <summary>
        /// Replaces any earlier value with a new dictionary. A null newName is stored as the
        /// entry's value.
        /// </summary>
        public NewNameParameter SetValue(string newName)
        {
            Value = new Dictionary<string, string>
            {
                {"name",newName}
            };

            return this;
        }
    }
}
