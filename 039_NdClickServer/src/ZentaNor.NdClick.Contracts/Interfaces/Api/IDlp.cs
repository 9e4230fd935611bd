/*
 * Contract that asks whether a DLP rule permits an action on one document version.
 */
using System.Threading.Tasks;
using ZentaNor.Rest.Contracts.Enums.V2;

namespace ZentaNor.NdClick.Contracts.Interfaces.Api
{
    public interface IDlp
    {
        Task<bool> CheckDlpRule(string envId, int version, int docNum, string repositoryGuid, DlpRules action);
    }
}
