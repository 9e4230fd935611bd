/*
 * Filters a raw mail header block down to its Received and Date fields, including their folded
 * continuation lines, and returns them one per line. GetHeaderName picks the field name from each
 * line, and IsMultiLineHeader peeks ahead without consuming to decide whether the next line still
 * belongs to the current field.
 */
using System;
using System.IO;
using System.Text;

namespace ZentaNor.Client.OutlookAddIn.Helpers
{
	public static class EmlHeaderParser
	{
		private const string RECEIVED_TAG_NAME = "received";
		private const string DATE_TAG_NAME = "date";

		public static string GetReceivedAndDateProperties(string rawHeader)
		{
			var stringBuilder = new StringBuilder();

			// Extract the headerName... the stuff before the ':' of the header...
			using (var currentString = new StringReader(rawHeader))
			{
				var headerData = currentString.ReadLine();

				// Reading stops at the first empty line or at end of input, so anything after a
				// blank line is ignored.
				while (!string.IsNullOrEmpty(headerData))
				{
					var headerName = GetHeaderName(headerData).ToLower();
					if (headerName == RECEIVED_TAG_NAME || headerName == DATE_TAG_NAME)
					{
						// Append the first line of this 'received' tag
						stringBuilder.AppendLine(headerData);

						// Receive-type attributes may be continued on multiple lines... don't ask...
						while (IsMultiLineHeader(currentString))
						{
							var headerAttribute = currentString.ReadLine();
							// A continuation line made only of whitespace makes the whole result
							// empty, discarding fields already collected.
							if (string.IsNullOrWhiteSpace(headerAttribute))
							{
								return string.Empty;
							}

							stringBuilder.AppendLine(headerAttribute);
						}
					}

					// Move to the next line
					headerData = currentString.ReadLine();
				}
			}

			return stringBuilder.ToString();
		}

		private static bool IsMultiLineHeader(TextReader reader)
		{
			var peekedChar = reader.Peek();
			if (peekedChar == -1)
			{
				return false;
			}

			var nextChar = (char) peekedChar;
			// A line beginning with a space or tab continues the previous field.
			return nextChar == ' ' || nextChar == '\t';
		}

		/// <summary>
		/// Returns the trimmed text before the first colon, e.g. "Received: from x" gives
		/// "Received"; a line without a colon gives an empty name and is skipped.
		/// </summary>
		private static string GetHeaderName(string headerData)
		{
			var headerName = string.Empty;
			var colonIndex = headerData.IndexOf(':');
			if (colonIndex >= 0)
			{
				if (headerData.Length >= colonIndex + 1)
				{
					headerName = headerData.Substring(0, colonIndex).Trim();
				}
			}

			return headerName;
		}
	}
}
