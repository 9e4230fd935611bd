/*
 * Search criteria sent as a data contract, with helpers for document ids. ParseDocumentId turns
 * text into a list of ids, rewriting each 12-digit run in the dashed 4-4-4 form, and
 * GetDocumentIdsString joins a list back with spaces. IsEmpty reports whether no criterion carries
 * any content.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Text.RegularExpressions;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Common.Interfaces;

namespace ZentaNor.Client.Common.Models
{
    [DataContract]
    public class SearchRequest
    {
        private const string ID_GROUP = "id";

        private static readonly Regex idPattern = new Regex(DOCUMENT_ID_PATTERN, RegexOptions.IgnoreCase | RegexOptions.Compiled);

        /// <summary>
        /// The whole input must be ids only: each is either 4-4-4 digits with dashes or 12 bare
        /// digits, separated by whitespace, a comma, or "or" with spaces in any case; the repeated
        /// named group "id" gathers every id in its Captures.
        /// </summary>
        private const string DOCUMENT_ID_PATTERN = @"^\s*(?<id>\d{4}-\d{4}-\d{4}|\d{12})(?:\s*(?:\s|,\s*|\sor\s+)(?<id>\d{4}-\d{4}-\d{4}|\d{12}))*\s*$";

        private const string ID_BLOCKS_SEPARATOR = "-";
        private const int DOCUMENT_ID_FOR_TRANSFORMATION_LENGTH = 12;

        private const string SPACE_SEPARATOR = " ";

        [DataMember]
        public string DocumentName { get; set; }

        [DataMember]
        public List<string> DocumentIds { get; set; }
       
        [DataMember]
        public string ModifiedBy { get; set; }

        [DataMember]
        public string ModifiedDate { get; set; }

        [DataMember]
        public string CreatedBy { get; set; }

        [DataMember]
        public string CreatedDate { get; set; }

        [DataMember]
        public string FullTextSearch { get; set; }

        [DataMember]
        public List<ProfileAttribute> ProfileAttributes { get; set; }

        public bool IsEmpty
        {
            get
            {
                // Profile attributes count only when one has a non-whitespace Value, and a null or
                // empty id list counts as empty.
                return string.IsNullOrWhiteSpace(this.DocumentName)
                    && (string.IsNullOrWhiteSpace(this.CreatedBy))
                    && string.IsNullOrWhiteSpace(this.CreatedDate)
                    && !this.DocumentIds.NullCheck(d => d.Any(), false)
                    && string.IsNullOrWhiteSpace(this.ModifiedBy)
                    && string.IsNullOrWhiteSpace(this.ModifiedDate)
                    && string.IsNullOrWhiteSpace(this.FullTextSearch)
                    && !this.ProfileAttributes.NullCheck(attributes => attributes.Any(attr => !string.IsNullOrWhiteSpace(attr.Value)), false);
            }
        }

        public static List<string> ParseDocumentId(string documentId)
        {
            if (!string.IsNullOrEmpty(documentId))
            {
                Match match = idPattern.Match(documentId); 
                if (match.Success)
                {
                    // Captures of the repeated id group in input order; for example,
                    // "123412341234, 5678-5678-5678" gives 1234-1234-1234 and 5678-5678-5678.
                    return match.Groups[ID_GROUP].Captures.Cast<Capture>()
                        .Select(id => id.Value)
                        .Select(GetTransformedId).ToList();
                }
            }
            // Returns null, not an empty list, for empty input or for any text that is not purely
            // ids.
            return null;
        }

        public static string GetDocumentIdsString(List<string> documentIds)
        {
            if (documentIds == null)
            {
                // A null list gives an empty string instead of throwing.
                return string.Empty;
            }

            return string.Join(SPACE_SEPARATOR, documentIds);
        }

        private static string GetTransformedId(string id)
        {
            // Dashed ids, which are 14 characters long, pass through unchanged.
            if (id.Length != DOCUMENT_ID_FOR_TRANSFORMATION_LENGTH)
            {
                return id;
            }

            var result = new StringBuilder();
            // Three 4-digit blocks joined by dashes, so 123456789012 becomes 1234-5678-9012.
            for (var i = 0; i < 3; i++)
            {
                if (i != 0)
                {
                    result.Append(ID_BLOCKS_SEPARATOR);
                }
                result.Append(id.Substring(i * 4, 4));
            }
            return result.ToString();
        }
    }
}
