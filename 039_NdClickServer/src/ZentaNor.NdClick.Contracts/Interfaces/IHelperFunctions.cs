/*
 * Contract for checking prohibited extensions, listing extensions and reading the user name.
 */
using System.Collections.Generic;

namespace ZentaNor.NdClick.Contracts.Interfaces
{
    public interface IHelperFunctions
    {
        bool EndsInProhibitedExtension(string filePath);

        string GetUserName();

        List<string> GetExtensions();
    }
}
