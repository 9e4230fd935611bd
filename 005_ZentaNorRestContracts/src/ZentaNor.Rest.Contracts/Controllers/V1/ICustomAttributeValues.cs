using System.Threading;
using ZentaNor.Rest.Contracts.Enums.V1;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using NdParentChildLookupList = ZentaNor.Rest.Client.DTO.NdParentChildLookupList;

namespace ZentaNor.Rest.Contracts.Controllers.V1
{
    /// <summary>
    /// Lookups services.
    /// </summary>
    public interface ICustomAttributeValues
    {
        /// <summary>
        /// Gets a paged list of values for a custom attribute lookup.
        /// </summary>
        /// <param name="repositoryId">The repository ID.</param>
        /// <param name="attributeId">The attribute ID returned from POST /customattrvalues/{repositoryId}/list.</param>
        /// <param name="parentAttributeValue">The attribute ID of the parent attribute that controls the appearance of this value.</param>
        /// <param name="filter">The filter expression using StartsWith as the operator.</param>
        /// <param name="skip">Skip over this many entries</param>
        /// <param name="top"> Select only the top number of entries after skipping</param>
        /// <param name="orderBy">Order by "Secnd" of "Name"</param>
        /// <param name="includeClosedItems">The boolean variable to tell whether we need to include closed items or not.</param>
        /// <param name="token">The token.</param>
        /// <param name="useLongName">Indicates whether to use LongValueName (text) in resulting value</param>
        /// <returns>OperationResult of <see cref="NdLookupList"/></returns>
        OperationResult<NdLookupList> GetLookup(string repositoryId,
                                                int attributeId,
                                                string parentAttributeValue,
                                                string filter,
                                                int skip,
                                                int top,
                                                NdLookupOrderByType? orderBy = null,
                                                bool includeClosedItems = false,
                                                CancellationToken token = default(CancellationToken),
                                                bool useLongName = false);

        /// <summary>
        /// Gets the value of an attribute from lookup.
        /// </summary>
        /// <param name="repositoryId">The repository ID.</param>
        /// <param name="attributeId">The attribut eId returned from POST /customattrvalues/{repositoryId}/list.</param>
        /// <param name="parentAttributeValue">The value of the parent attribute that controls the value of this child attribute.</param>
        /// <param name="value">The value of the attribute to look up.</param>
        /// <param name="token">The token.</param>
        /// <param name="useLongName">Indicates whether to use LongValueName (text) in resulting value</param>
        /// <returns>OperationResult of <see cref="NdLookupItem"/></returns>
        OperationResult<NdLookupItem> GetLookupItem(string repositoryId,
                                                    int attributeId,
                                                    string parentAttributeValue,
                                                    string value,
                                                    CancellationToken token = default(CancellationToken),
                                                    bool useLongName = false);

        /// <summary>
        /// Gets a paged list of values for a custom attribute lookup.
        /// </summary>
        /// <param name="repositoryId">The repository ID.</param>
        /// <param name="attributeId">The attribute ID returned from POST /customattrvalues/{repositoryId}/list.</param>
        /// <param name="parentValue">The attribute ID of the parent attribute that controls the appearance of this value.</param>
        /// <param name="filter">The filter expression. Format: &lt;Column&gt; &lt;Operator&gt; &lt;Value&gt; [and|or] &lt;Column&gt; &lt;Operator&gt; &lt;Value&gt; Supported Operators:: eq: Equal to ne: Not Equal to gt: Greater than ge: Greater than or Equal to lt: Less than le: Less than or Equal to startswith: Starts with [null|""]: The entire expression is optional</param>
        /// <param name="orderBy">Order results by column name and direction. [&lt;column name&gt;[-|-asc|-desc]] [,] The Column List is to repeat the parameter: ModDate-desc,CreDate-asc</param>
        /// <param name="selectColumns">Comma separated list where the first element indicates whether the value must be unique and the rest indicate the columns to include in the results. Determines che column values to be returned in the response: [1|0]b,&lt;Column Name&gt;,&lt;Column Name&gt;…</param>
        /// <param name="skip">Skip over this many entries</param>
        /// <param name="top"> Select only the top number of entries after skipping</param>
        /// <param name="setOrderbyDefault">When true it is better to leave OrderBy empty. If OrderBy has something then we will always enforce it. This is legacy for a number of mainly mobile clients.</param>
        /// <param name="token">The token.</param>
        /// <param name="useLongName">Indicates whether to use LongValueName (text) in resulting value</param>
        /// <returns>OperationResult of <see cref="NdLookupList"/></returns>
        OperationResult<NdLookupList> GetLookup(string repositoryId,
                                                int attributeId,
                                                string parentValue = null,
                                                string filter = null,
                                                NdLookupOrderByType? orderBy = null,
                                                NdLookupColumnName[] selectColumns = null,
                                                int? skip = null,
                                                int? top = null,
                                                bool? setOrderbyDefault = null,
                                                CancellationToken token = default(CancellationToken),
                                                bool useLongName = false);

        /// <summary>
        /// Gets a paged list of values for a custom attribute lookup that has ParentChild Attribute.
        /// </summary>
        /// <param name="repositoryId">The repository ID.</param>
        /// <param name="childAttributeId">The child attribute ID returned from POST /customattrvalues/{repositoryId}/list.</param>
        /// <param name="top">Select only the top number of entries after skipping.</param>
        /// <param name="skipToken">Top most parent [parentValue--childValue]</param>
        /// <param name="selectColumns">Comma separated list where the first element indicates whether the value must be unique and the rest indicate the columns to include in the results. Determines che column values to be returned in the response: [1|0]b,&lt;Column Name&gt;,&lt;Column Name&gt;…</param>
        /// <param name="token">The token.</param>
        /// <param name="useLongName">Indicates whether to use LongValueName (text) in resulting value</param>
        /// <returns>OperationResult of <see cref="NdParentChildLookupList"/></returns>
        OperationResult<NdParentChildLookupList> GetParentChildLookup(string repositoryId,
                                                                      int childAttributeId,
                                                                      int? top = null,
                                                                      string skipToken = null,
                                                                      NdParentChildLookupColumnName[] selectColumns = null,
                                                                      CancellationToken token = default(CancellationToken), 
                                                                      bool useLongName = false);
    }
}
