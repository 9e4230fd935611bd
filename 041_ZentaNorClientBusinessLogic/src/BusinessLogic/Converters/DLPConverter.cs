/*
 * Maps data loss prevention rules from a document model to a distinct list of DlpRules values, and
 * converts such lists to and from an integer bit mask. Convert passes the rules of enabled
 * policies to GetDlpRules, and the mask methods OR or test each enum value's bits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZentaNor.Client.Common.Contracts.Interfaces.Converters;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Helpers;
using V2 = ZentaNor.Rest.Contracts.Models.V2;

namespace ZentaNor.Client.BusinessLogic.Converters
{
    public class DLPConverter : IResponseConverter<List<DlpRules>, V2.DocumentModel>, IDlpConverter
    {
        public List<DlpRules> Convert(V2.DocumentModel response, params object[] convertParams)
        {
            // A missing policy container leaves rules null, which GetDlpRules turns into an empty
            // list; a policy without a DlpPolicy counts as disabled.
            var rules = response.DlpPolicies?.Policies?
                            .Where(policy => policy.DlpPolicy?.Enabled ?? false)
                            .SelectMany(policy => policy.DlpPolicy?.Rules ?? new List<V2.DlpRule>());

            return GetDlpRules(rules);
        }

        public List<DlpRules> ConvertFromFlags(int flags)
        {
            var result = new List<DlpRules>();
            foreach (DlpRules enumValue in Enum.GetValues(typeof(DlpRules)))
            {
                // Any shared bit selects a member, so a zero-valued member is never added. With
                // members 1, 2 and 4, flags 5 yields 1 and 4.
                if ((flags & ((int) enumValue)) != 0)
                {
                    result.Add(enumValue);
                }
            }

            return result;
        }

        public int ConvertToFlags(List<DlpRules> rules)
        {
            var result = 0;
            foreach (var rule in rules)
            {
                result |= (int) rule;
            }

            return result;
        }

        public int ConvertToFlags(V2.DlpPolicy dlpPolicy)
        {
            // A null or disabled policy yields 0.
            if (dlpPolicy?.Enabled != true)
            {
                return 0;
            }

            return ConvertToFlags(GetDlpRules(dlpPolicy?.Rules));
        }

        private List<DlpRules> GetDlpRules(IEnumerable<V2.DlpRule> policies)
        {
            var rules = new List<DlpRules>();
            if (policies != null)
            {
                foreach (var policy in policies)
                {
                    if (policy.Enabled && DlpRulesHelper.TryGetRule(policy.Id, out var rule))
                    {
                        rules.Add(rule);
                    }
                }
            }

            // Distinct collapses a rule listed by several policies into one entry.
            return rules.Distinct().ToList();
        }
    }
}
