using System;
using System.Collections.Generic;

namespace ZentaNor.Client.Common.Contracts.Interfaces
{
	/// <summary>
	///     web bridge interface
	/// </summary>
	public interface INdWebBridge
	{
		/// <summary>
		/// Get url for Quick Search of specified identifiers
		/// </summary>
		/// <param name="identifiers">Identifiers collection</param>
		/// <returns>Tuple{string,bool} Search url and Number of identifiers combined together</returns>
		Tuple<string, bool> SearchDocumentsByIdentifiersUrl(IEnumerable<string> identifiers);
	}
}
