/*
 * Contract that maps user names to eIds, checks a pair of them, and looks up session values by
 * eId.
 */
using ZentaNor.Rest.Contracts.Models.V2;

namespace ZentaNor.NdClick.Contracts.Interfaces
{
    public interface IEnhancedSecurity
    {
        NdSessionValueInfo GetSessionValueByEid(string eId);

        void SetOrUpdateUserNameEIdDictionary(string userName, string eId);

        bool IsValidEIdByUserName(string userName, string eId);
    }
}
