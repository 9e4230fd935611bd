/*
 * Declares a two-way converter between the client's LookupItem and the REST model NdLookupItem.
 */
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;

namespace ZentaNor.Client.BusinessLogic.ProfileAttributes
{
    public interface ILookupItemConverter
    {
        LookupItem Convert(NdLookupItem value);
        NdLookupItem ConvertBack(LookupItem value);
    }
}
