using System;
using System.Collections.Generic;
using System.Linq;
using ZentaNor.Rest.Contracts.Enums.V2;

namespace ZentaNor.Rest.Contracts.Helpers
{
    /// <summary>
    /// Helper class for getting <see cref="DlpRules"/> from the Guid.
    /// </summary>
    public static class DlpRulesHelper
    {
        /// <summary>
        /// The mapping must stay one-to-one. A repeated Guid key throws while the type initializes,
        /// and every later call to the helper then fails.
        /// </summary>
        private static readonly Dictionary<Guid, DlpRules> Rules = new Dictionary<Guid, DlpRules>
        {
            {Guid.Parse("4c756357-b461-4a5c-b9e1-c91bb52d4582"), DlpRules.DeliverSecureLink},
            {Guid.Parse("06b5b170-603d-41d1-8f44-f785731ed0b7"), DlpRules.DownloadDocument},
            {Guid.Parse("c64de81c-63d7-4df8-a093-eb46f997e1aa"), DlpRules.CopyDocument},
            {Guid.Parse("854ed552-8038-4257-9fe4-b6945a7aa2e6"), DlpRules.MoveDocument},
            {Guid.Parse("f2e41795-7248-494e-8ef4-fa16e3508a7d"), DlpRules.PrintDocument},
            {Guid.Parse("5426c365-8f91-4c62-b6fe-fbbec4a43ed0"), DlpRules.NdSync},
            {Guid.Parse("e8fe4bef-6408-4048-a108-b2ffd7464908"), DlpRules.Echoing},
            {Guid.Parse("01d9056a-5e3e-4efc-8971-0b5e48db8b16"), DlpRules.ModifyAccess},
            {Guid.Parse("30294acb-10e3-4042-9c4b-a779b79e7207"), DlpRules.CollaborationSpaces},
            {Guid.Parse("13b432bc-eb9a-47d6-bd18-9766a87e1a69"), DlpRules.OfficeOnline},
            {Guid.Parse("ca79b530-d4a7-4a01-9504-92f0199fd42f"), DlpRules.AttachDocument}
        };

        /// <summary>
        /// This is the reverse of Rules. One rule listed under two Guids would make ToDictionary
        /// throw at type initialization.
        /// </summary>
        private static readonly Dictionary<DlpRules, Guid> Guids = Rules.ToDictionary(keyValuePair => keyValuePair.Value, keyValuePair => keyValuePair.Key);

        /// <summary>
        /// Gets Guid by <see cref="DlpRules"/>
        /// </summary>
        /// <param name="rule">DLP rule</param>
        /// <param name="ruleGuid">DLP rule guid</param>
        /// <returns>True if success</returns>
        public static bool TryGetGuid(DlpRules rule, out Guid ruleGuid)
        {
            // A rule missing from the table returns false, and ruleGuid is the default Guid.
            return Guids.TryGetValue(rule, out ruleGuid);
        }

        /// <summary>
        /// Gets <see cref="DlpRules"/>
        /// </summary>
        /// <param name="ruleGuid">DLP rule guid</param>
        /// <param name="rule">DLP rule</param>
        /// <returns>True if success</returns>
        public static bool TryGetRule(Guid ruleGuid, out DlpRules rule)
        {
            // An unlisted Guid returns false, and rule is left at the numeric value 0 of DlpRules.
            return Rules.TryGetValue(ruleGuid, out rule);
        }
    }
}
