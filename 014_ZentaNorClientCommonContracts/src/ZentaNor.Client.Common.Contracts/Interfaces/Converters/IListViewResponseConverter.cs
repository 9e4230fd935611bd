/*
 * Names a converter from ListViewResponse to TOutput and adds no members.
 */
using ZentaNor.Rest.Contracts.Models.V2;

namespace ZentaNor.Client.Common.Contracts.Interfaces.Converters
{
    public interface IListViewResponseConverter<out TOutput> : IResponseConverter<TOutput, ListViewResponse>
    {
    }
}
