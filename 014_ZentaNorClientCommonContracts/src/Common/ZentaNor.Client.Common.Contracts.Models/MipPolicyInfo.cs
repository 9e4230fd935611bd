/*
 * Pairs a MIP policy name with an integer MipRules value.
 */
namespace ZentaNor.Client.Common.Contracts.Models
{
    public class MipPolicyInfo
    {
        public string MipPolicyName { get; set; }
        public int MipRules { get; set; }
    }
}
