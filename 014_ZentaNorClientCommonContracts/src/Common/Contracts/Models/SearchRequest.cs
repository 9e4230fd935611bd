/*
 * Carries the criteria of a document search as a data contract, filled in directly or from
 * advanced search parameters. IsEmpty decides whether any criterion is set by combining
 * AllSearchCriteriasExceptExtensionsFilters with checks on the extension and location filter
 * lists. ParseIdForSearching turns typed id text into a list of ids in dashed 4-4-4 form, and
 * GetDocumentIdsString joins such a list back with spaces, which the same pattern accepts again.
 */
using ZentaNor.Client.Common.Contracts ;
using System.Collections.Generic;
using System.Linq ;
using System.Runtime.Serialization;
using System.Text;
using System.Text.RegularExpressions;

namespace ZentaNor.Client.Common.Contracts.Models
{
  [DataContract]
  public class SearchRequest
  {
    [DataMember]
    public string Name { get; set; }

    // IDs for searching that was entered in the form: DocumentIds [with possible delimiter(s) in the middle].
    // Usualy delimiter could be comma followed by optional white space or even one or more white space
    [DataMember]
    public List<string> Ids { get; set; }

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

    [DataMember]
    public List<ValuesFilter> ExtensionsFilters { get; set; }

    [DataMember]
    public List<ValuesFilter> FlexStoreLocationsFilters { get; set; }

    [DataMember]
    public string ContainerId { get; set; }

    [DataMember]
    public string CabinetId { get; set; }

    [DataMember]
    public bool PerformContainerSearch { get; set; }

    /// <summary>
    /// Backed by paginationItemsCount, which starts at 20 for instances built with new.
    /// </summary>
    [DataMember]
    public uint PaginationItemsCount
    {
      get => paginationItemsCount;
      set => paginationItemsCount = value;
    }

    /// <summary>
    /// Container, cabinet, version-search, subfolder and pagination settings are not looked at, so
    /// a request with only a ContainerId still counts as empty.
    /// </summary>
    public bool IsEmpty => AllSearchCriteriasExceptExtensionsFilters()
                           && this.ExtensionsFilters?.Any() != true 
                           && this.FlexStoreLocationsFilters?.Any() != true;

    [DataMember]
    public bool SearchVersionNames { get; set; }

    [DataMember]
    public bool SearchVersionsText { get; set; }

    [DataMember]
    public List<string> SubcontainersForSearch { get; set; }

    [DataMember]
    public bool SearchSubFolders { get; set; }

    private const string ID_GROUP = "id";
    /// <summary>
    /// The whole string must be one or more ids. Each id is either 4-4-4 digits with dashes or 12
    /// plain digits. Ids are separated by whitespace, by a comma with optional spaces, or by the
    /// word or between whitespace, and surrounding whitespace is allowed. Every id is captured
    /// under the same group name, so the group keeps all of them in order: "1234-5678-9012,
    /// 111122223333" yields two captures.
    /// </summary>
    private const string DOCUMENT_ID_PATTERN = @"^\s*(?<id>\d{4}-\d{4}-\d{4}|\d{12})(?:\s*(?:\s|,\s*|\sor\s+)(?<id>\d{4}-\d{4}-\d{4}|\d{12}))*\s*$";
    private const string ID_BLOCKS_SEPARATOR = "-";
    private const int DOCUMENT_ID_FOR_TRANSFORMATION_LENGTH = 12;

    private static readonly Regex idPattern = new (DOCUMENT_ID_PATTERN,
      RegexOptions.Compiled | RegexOptions.IgnoreCase);

    private const string SPACE_SEPARATOR = " ";
    private uint paginationItemsCount = 20;

    /// <summary>
    /// True when the name, every text field and the id list are unset and no profile attribute has
    /// a non-blank value. An attribute whose value is only whitespace counts as unset. The
    /// null-check helper is given false as the value for a null list.
    /// </summary>
    public bool AllSearchCriteriasExceptExtensionsFilters() => string.IsNullOrWhiteSpace(Name)
                                                               && IfNotNullExtension.NullCheck(this.Ids, ids => ids.Any(), false) != true
                                                               && string.IsNullOrWhiteSpace(this.ModifiedBy)
                                                               && string.IsNullOrWhiteSpace(this.ModifiedDate)
                                                               && string.IsNullOrWhiteSpace(this.CreatedBy)
                                                               && string.IsNullOrWhiteSpace(this.CreatedDate)
                                                               && string.IsNullOrWhiteSpace(this.FullTextSearch)
                                                               && IfNotNullExtension.NullCheck(ProfileAttributes, attributes => attributes.Any(attr => !string.IsNullOrWhiteSpace(attr.Value)), false) != true;

    /// <summary>
    /// Copies the advanced fields one to one. A non-blank DocumentId becomes a one-item Ids list
    /// exactly as typed, without going through ParseIdForSearching. ProfileAttributes must not be
    /// null because Select is called on it directly. The two filter lists are the same list
    /// objects, not copies.
    /// </summary>
    public static SearchRequest FromAdvancedSearchParameters(AdvancedSearchParameters advancedSearchParameters)
    {
      return new SearchRequest
      {
        Name = advancedSearchParameters.DocumentName,
        Ids = string.IsNullOrWhiteSpace(advancedSearchParameters.DocumentId) ? null : new List<string> { advancedSearchParameters.DocumentId },
        ModifiedBy = advancedSearchParameters.ModifiedBy,
        ModifiedDate = advancedSearchParameters.ModifiedDate,
        CreatedBy = advancedSearchParameters.CreatedBy,
        CreatedDate = advancedSearchParameters.CreatedDate,
        FullTextSearch = advancedSearchParameters.FullTextSearchString,
        ProfileAttributes = advancedSearchParameters.ProfileAttributes
                              .Select(profileAttribute => new ProfileAttribute { Id = profileAttribute.Key, Value = profileAttribute.Value }).ToList(),
        ExtensionsFilters = advancedSearchParameters.ExtensionsFilters,
        FlexStoreLocationsFilters = advancedSearchParameters.FlexStoreLocationsFilters,
        SearchVersionNames = advancedSearchParameters.SearchVersionNames,
        SearchVersionsText = advancedSearchParameters.SearchVersionsText
      };
    }

    /// <returns>
    /// <para>List of transformed to the standard sequence of id string;</para>
    /// <para>or null if string does not match mask</para>
    /// </returns>
    /// <see cref="DocumentUtility.TryParseDocument(string, out string)" />
    public static List<string> ParseIdForSearching(string documentId)
    {
      // Null or empty input returns null. Whitespace-only input fails the match, since at least
      // one id is required, and also returns null.
      if (!string.IsNullOrEmpty(documentId))
      {
        var match = idPattern.Match(documentId);
        if (match.Success)
        {
          // For example, "123456789012 or 1111-2222-3333" gives ["1234-5678-9012",
          // "1111-2222-3333"].
          return match.Groups[ID_GROUP].Captures.Cast<Capture>().Select(id => id.Value).Select(GetTransformedId).ToList();
        }
      }

      return null;
    }

    /// <summary>
    /// Null gives an empty string; otherwise ids are joined by single spaces, a separator
    /// ParseIdForSearching accepts, so parsed ids can be parsed again.
    /// </summary>
    public static string GetDocumentIdsString(List<string> documentIds)
    {
      if (documentIds == null)
      {
        return string.Empty;
      }
      
      return string.Join(SPACE_SEPARATOR, documentIds);
    }
    
    private static string GetTransformedId(string id)
    {
      // Only 12-character ids are regrouped; dashed ids have 14 characters and are returned
      // unchanged.
      if (id.Length != DOCUMENT_ID_FOR_TRANSFORMATION_LENGTH)
      {
        return id;
      }

      var transformedId = new StringBuilder();
      // Takes characters 0-3, 4-7 and 8-11 and puts a dash before the second and third block.
      for (int i = 0; i < 3; i++)
      {
        if (i != 0)
        {
          transformedId.Append(ID_BLOCKS_SEPARATOR);
        }

        transformedId.Append(id.Substring(i*4, 4));
      }

      return transformedId.ToString();
    }
  }
}
