/*
 * Orders hosts for display. It takes the first dot-separated label of each host name, upper-cases
 * it, maps it onto the HostModelsUiOrdering enum and compares the resulting enum values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ZentaNor.LDService.Dashboard.Enums;
using ZentaNor.LDService.Dashboard.Models;

namespace ZentaNor.LDService.Dashboard.Comparers
{
    public sealed class HostModelUiOrderingComparer : IComparer<HostModel>
    {
        public int Compare(HostModel x, HostModel y)
        {
            HostModelsUiOrdering left = ParseHostModel(x);
            HostModelsUiOrdering right = ParseHostModel(y);

            return left.CompareTo(right);
        }

        private static HostModelsUiOrdering ParseHostModel(HostModel host)
        {
            // If the label does not parse, TryParse leaves hostId at its default, VAULT (0), so
            // unknown hosts sort together with VAULT. A numeric label such as "3" parses to the
            // enum value with that number.
            Enum.TryParse(host.HostName.Split('.').First().ToUpper(), out HostModelsUiOrdering hostId);

            return hostId;
        }
    }
}
