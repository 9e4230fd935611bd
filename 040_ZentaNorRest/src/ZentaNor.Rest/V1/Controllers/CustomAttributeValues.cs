/*
 * Builds and sends HTTP GET requests for attribute lookup data: pages of values for one attribute,
 * a single value, and a parent-child list for a child attribute. Each method gets a builder from
 * the injected factory and passes this controller to SetInitialData. It then appends path segments
 * in a fixed order: repository id, the "all" segment where used, the attribute id, and then the
 * optional double-encoded parent and value. Query parameters come next, and the request runs on
 * the default client. Only the last two methods check their arguments and hand the cancellation
 * token to Execute.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using ZentaNor.Decorators.Contract.Attributes;
using ZentaNor.Rest.Contracts.Controllers.V1;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Enums.V1;
using ZentaNor.Rest.Contracts.Exceptions;
using ZentaNor.Rest.Contracts.Models;
using NdParentChildLookupList = ZentaNor.Rest.Client.DTO.NdParentChildLookupList;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Infrastructure;
using ZentaNor.Rest.Infrastructure.Interfaces;
using ZentaNor.Rest.Infrastructure.netfx.System;
using ZentaNor.Rest.Infrastructure.RequestParameters;
using ZentaNor.Rest.V1.Parameters;

namespace ZentaNor.Rest.V1.Controllers;

#nullable enable

/// <summary>
/// Supplies version V1 and the "attributes" base part as controller metadata, alongside the
/// ICustomAttributeValues operations.
/// </summary>
public class CustomAttributeValues : ICustomAttributeValues, IControllerMetadata
{
    /// <summary>
    /// Path segment placed between the repository id and the child attribute id, used only by
    /// GetParentChildLookup.
    /// </summary>
    private const string AllUriPart = "all";

    private readonly IRequestBuilderFactory requestBuilderFactory;

    private readonly IClientProvider clientProvider;

    public CustomAttributeValues(
        IRequestBuilderFactory requestBuilderFactory,
        IClientProvider clientProvider)
    {
        this.requestBuilderFactory = requestBuilderFactory;
        this.clientProvider = clientProvider;
    }

    public ApiVersion ApiVersion => ApiVersion.V1;

    public string BaseUrlPart => "attributes";

    [ContentCacheMethod]
    public OperationResult<NdLookupList> GetLookup(
        string repositoryId,
        int attributeId,
        string parentAttributeValue,
        string filter,
        int skip,
        int top,
        NdLookupOrderByType? orderBy = null,
        bool includeClosedItems = false,
        CancellationToken token = default,
        bool useLongName = false)
    {
        // Each call takes its own builder from the factory, and all of its segments and parameters
        // are set before Build.
        var requestBuilder = this.requestBuilderFactory.Get();

        requestBuilder
            .SetInitialData(this)
            .SetMethod(HttpMethod.Get)
            .AddUriPart(repositoryId)
            .AddUriPart(attributeId.ToString())
            .AddQueryParameter(new UseLongNameParameter(useLongName));

        // A parent value that is null, empty or only whitespace adds no segment, so the path ends
        // at the attribute id.
        if (!string.IsNullOrWhiteSpace(parentAttributeValue))
        {
            requestBuilder.AddDoubleEncodedUriPart(parentAttributeValue);
        }

        // This overload always asks for the description, parent, defaulting and closed columns;
        // callers cannot change the selection.
        var selectParam = new SelectParameter()
            .AppendValue(SelectParameter.Description)
            .AppendValue(SelectParameter.Parent)
            .AppendValue(SelectParameter.Defaulting)
            .AppendValue(SelectParameter.Closed);

        // Top and skip are always sent here, even when they are zero.
        requestBuilder
            .AddQueryParameter(selectParam)
            .AddQueryParameter(new TopParameter(top))
            .AddQueryParameter(new RequestParameter<int>("$skip", skip));

        if (orderBy.HasValue)
        {
            requestBuilder
                .AddQueryParameter(new OrderByParameter().SetValue(orderBy.Value));
        }

        // Collects the caller's raw filter and the closed-item condition into one parameter,
        // joined with AND.
        var filterParam = new FilterParameter();

        if (!string.IsNullOrWhiteSpace(filter))
        {
            filterParam.AppendAndExpression(FilterParameter.RawFilter, filter);
        }

        // The string passed is "false", since false.ToString() gives "False" and ToLower lowers
        // it. With filter "x" and includeClosedItems false, both expressions are ANDed together.
        if (!includeClosedItems)
        {
            filterParam.AppendAndExpression(
                FilterParameter.ClosedExpression, false.ToString().ToLower());
        }

        // The filter parameter is left out when nothing was appended. For example, a blank filter
        // with includeClosedItems true adds no filter.
        if (!string.IsNullOrEmpty(filterParam.Value))
        {
            requestBuilder.AddQueryParameter(filterParam);
        }

        var client = this.clientProvider.GetDefaultClient();

        return requestBuilder
            .Build<NdLookupList>()
            .Execute(client);
    }

    [ContentCacheMethod]
    public OperationResult<NdLookupItem> GetLookupItem(
        string repositoryId,
        int attributeId,
        string parentAttributeValue,
        string value,
        CancellationToken token = default,
        bool useLongName = false)
    {
        // Empty value in real world can mean that user just doesn't have a value for this specific attribute.
        // Treat it as a sign to stop the search.
        if (string.IsNullOrEmpty(value))
        {
            // An empty value returns a successful result carrying no item, and no request is sent.
            // A whitespace-only value still goes to the server.
            return OperationResult.Successful<NdLookupItem>();
        }

        var requestBuilder = this.requestBuilderFactory.Get();

        requestBuilder
            .SetInitialData(this)
            .SetMethod(HttpMethod.Get)
            .AddUriPart(repositoryId)
            .AddUriPart(attributeId.ToString())
            .AddQueryParameter(new UseLongNameParameter(useLongName));

        if (!string.IsNullOrWhiteSpace(parentAttributeValue))
        {
            requestBuilder.AddDoubleEncodedUriPart(parentAttributeValue);
        }

        // The value is always the last path segment, after the parent segment when a parent is
        // given.
        requestBuilder
            .AddDoubleEncodedUriPart(value);

        var client = this.clientProvider.GetDefaultClient();

        return requestBuilder
            .Build<NdLookupItem>()
            .Execute(client);
    }

    public OperationResult<NdLookupList> GetLookup(
        string repositoryId,
        int attributeId,
        string? parentValue = null,
        string? filter = null,
        NdLookupOrderByType? orderBy = null,
        NdLookupColumnName[]? selectColumns = null,
        int? skip = null,
        int? top = null,
        bool? setOrderbyDefault = null,
        CancellationToken token = default,
        bool useLongName = false)
    {
        // Unlike the content-cache overloads, this one rejects a null or empty repository id
        // before building anything.
        Guard.NotNullOrEmpty(() => repositoryId);

        // An attribute id of 0 or -1 fails here, while 1 passes.
        Guard.IsValid(() => attributeId, attrId => attrId > 0, "Parameter cannot be zero or negative.");

        var requestBuilder = this.requestBuilderFactory.Get();

        requestBuilder
            .SetInitialData(this)
            .SetMethod(HttpMethod.Get)
            .AddUriPart(repositoryId)
            .AddUriPart(attributeId.ToString())
            .AddQueryParameter(new UseLongNameParameter(useLongName));

        if (!string.IsNullOrWhiteSpace(parentValue))
        {
            requestBuilder.AddDoubleEncodedUriPart(parentValue);
        }

        if (!string.IsNullOrWhiteSpace(filter))
        {
            requestBuilder.AddQueryParameter(new FilterParameter()
                .AppendAndExpression(FilterParameter.RawFilter, filter));
        }

        if (orderBy.HasValue)
        {
            requestBuilder
                .AddQueryParameter(new OrderByParameter()
                    .SetValue(orderBy.Value));
        }

        // Set select columns if a select clause is present, change default behavior
        if (selectColumns is not null && selectColumns.Any())
        {
            // Columns are appended in array order, and this replaces the server's default column
            // set only when at least one column is given.
            var selectParam = new SelectParameter();

            foreach (var columnName in selectColumns)
            {
                selectParam.AppendValue(columnName.GetStringValue());
            }

            requestBuilder.AddQueryParameter(selectParam);
        }

        // Skip and top are sent only when supplied, so leaving them null lets the server apply its
        // own paging.
        if (skip.HasValue)
        {
            requestBuilder
                .AddQueryParameter(new RequestParameter<int>("$skip", skip.Value));
        }

        if (top.HasValue)
        {
            requestBuilder
                .AddQueryParameter(new TopParameter(top.Value));
        }

        // Sent as a plain boolean query parameter whenever a value is given, whether true or
        // false.
        if (setOrderbyDefault.HasValue)
        {
            requestBuilder
                .AddQueryParameter(new RequestParameter<bool>("setOrderbyDefault", setOrderbyDefault.Value));
        }

        var client = this.clientProvider.GetDefaultClient();

        // The token is forwarded here, so the caller can cancel this request.
        return requestBuilder
            .Build<NdLookupList>()
            .Execute(client, token);
    }

    public OperationResult<NdParentChildLookupList> GetParentChildLookup(
        string repositoryId,
        int childAttributeId,
        int? top = null,
        string? skipToken = null,
        NdParentChildLookupColumnName[]? selectColumns = null,
        CancellationToken token = default,
        bool useLongName = false)
    {
        Guard.NotNullOrEmpty(() => repositoryId);

        Guard.IsValid(() => childAttributeId, attrId => attrId > 0, "Parameter cannot be zero or negative.");

        var requestBuilder = this.requestBuilderFactory.Get();

        // The path reads repository, then "all", then child attribute id, and the order of these
        // calls sets that order.
        requestBuilder
            .SetInitialData(this)
            .SetMethod(HttpMethod.Get)
            .AddUriPart(repositoryId)
            .AddUriPart(AllUriPart)
            .AddUriPart(childAttributeId.ToString())
            .AddQueryParameter(new UseLongNameParameter(useLongName));

        if (top.HasValue)
        {
            // Top is clamped to the range 1 to 500: 0 becomes 1, 1000 becomes 500, and 50 stays
            // 50. A null top is not sent.
            top = Math.Min(500, Math.Max(1, top.Value));
            requestBuilder
                .AddQueryParameter(new TopParameter(top.Value));
        }

        // Only null or empty tokens are skipped. A whitespace-only token is still sent, unlike the
        // whitespace checks used elsewhere.
        if (!string.IsNullOrEmpty(skipToken))
        {
            requestBuilder
                .AddQueryParameter(new SkipTokenParameter(skipToken));
        }

        // Set select columns if a select clause is present, change default behavior
        if (selectColumns is not null && selectColumns.Any())
        {
            var selectParam = new SelectParameter();

            foreach (var columnName in selectColumns)
            {
                // Each column enum is turned into its string form with GetStringValue, in the
                // order the caller gave.
                selectParam.AppendValue(columnName.GetStringValue());
            }

            requestBuilder.AddQueryParameter(selectParam);
        }

        var client = this.clientProvider.GetDefaultClient();

        // The response is read as the parent-child list type from the client DTO namespace, set by
        // the alias at the top.
        return requestBuilder
            .Build<NdParentChildLookupList>()
            .Execute(client, token);
    }
}
