/*
 * Plain settable options for comparing documents: ten flags naming kinds of difference to ignore,
 * each false until set, and the Word granularity at which changes are reported.
 */
using Microsoft.Office.Interop.Word;

namespace ZentaNor.Client.WordAddIn
{
	public class ComparisonSettings
	{
		public bool CompareIgnoreCase { get; set; }
		public bool CompareIgnoreComments { get; set; }
		public bool CompareIgnoreFields { get; set; }
		public bool CompareIgnoreFormatting { get; set; }
		public bool CompareIgnoreHeaders { get; set; }
		public bool CompareIgnoreMoves { get; set; }
		public bool CompareIgnoreNotes { get; set; }
		public bool CompareIgnoreTables { get; set; }
		public bool CompareIgnoreTextboxes { get; set; }
		public bool CompareIgnoreWhiteSpace { get; set; }
		/// <summary>
		/// Uses the Word interop granularity type; when never set, it holds that enum's zero value.
		/// </summary>
		public WdGranularity CompareChangeLevel { get; set; }
	}
}
