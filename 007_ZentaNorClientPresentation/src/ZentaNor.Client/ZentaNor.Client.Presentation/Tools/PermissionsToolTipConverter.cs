/*
 * Turns a string containing <Bold>…</Bold> tags into WPF text runs for a tooltip, with each tagged
 * span in bold and the text between spans in plain runs. The runs are returned as the inline
 * collection of a new paragraph.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Data;
using System.Windows.Documents;

namespace ZentaNor.Client.Presentation.Tools
{
	public class PermissionsToolTipConverter : IValueConverter
	{
		/// <summary>
		/// The lazy (.*?) stops at the nearest closing tag; Singleline lets a bold span cross line
		/// breaks, and tag case is ignored.
		/// </summary>
		private readonly Regex regexReportAnchor = new Regex("\\<Bold\\>(.*?)\\<\\/Bold\\>", RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.Compiled);

		#region IValueConverter Members

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// A null or non-string value makes Matches throw.
			var stringValue = value as string;
			var resultParagraph = new Paragraph();
			var matches = regexReportAnchor.Matches(stringValue);
			if (matches.Count == 0)
			{
				resultParagraph.Inlines.Add(new Run(stringValue));
			}
			else
			{
				// Marks the end of the previous match, so the text between matches becomes plain
				// runs.
				int nextIndex = 0;
				for (int i = 0; i < matches.Count; i++)
				{
					var match = matches[i];
					if (nextIndex != match.Index)
					{
						resultParagraph.Inlines.Add(new Run(stringValue.Substring(nextIndex, match.Index - nextIndex)));
					}

					// Example: "Read <Bold>Owner</Bold> only" yields "Read ", a bold "Owner" and
					// then " only".
					resultParagraph.Inlines.Add(new Run(stringValue.Substring(match.Groups[1].Index, match.Groups[1].Length)) { FontWeight = FontWeights.Bold });
					nextIndex = match.Index + match.Length;
				}

				if (nextIndex < stringValue.Length)
				{
					resultParagraph.Inlines.Add(new Run(stringValue.Substring(nextIndex)));
				}
			}

			return resultParagraph.Inlines;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}

		#endregion
	}
}
