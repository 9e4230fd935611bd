using System;
using System.Collections.Generic;

namespace ZentaNor.Client.Common.Interfaces
{
    /// <summary>
    /// The bool in the returned tuple tells callers whether the search URL is callback based.
    /// </summary>
    public interface INdWebBridge
    {
        /// <summary>
        /// Gets a display name search url, and if the url is callback based or not, based on the supplied identifier
        /// </summary>
        /// <param name="identifiers">The list of identifiers to search for, mainly so it can be callback based, or not, matching the existing prefs</param>
        /// <returns>The display search url and if it's callback based</returns>
        Tuple<string, bool> SearchDocumentsByIdentifiersUrl(IEnumerable<string> identifiers);
    }
}
