/*
 * Reads and updates MIP policy data for a document ID and version; the rules are passed as an
 * integer.
 */
using ZentaNor.Client.Common.Contracts.Models;

namespace ZentaNor.Client.Common.Contracts.Interfaces;

public interface IMipPoliciesDataAdapter
{
    MipPolicyInfo GetMipPolicyInfo(string documentId, int version);

    void UpdateMipInformation(string documentId, int version, string mipPolicyName, int mipRules);
}
