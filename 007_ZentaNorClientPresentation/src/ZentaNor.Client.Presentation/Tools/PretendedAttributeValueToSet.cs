using System.Collections.Generic;
using System.Threading;
using ZentaNor.Client.Common.Contracts.Models;

namespace ZentaNor.Client.Presentation.Tools
{
    /// <summary>
    /// A value to set on a profile attribute: the lookup items chosen, or a typed value that is looked up first.
    /// </summary>
    public class PretendedAttributeValueToSet
    {
        public List<LookupItem> LookupModels { get; set; }

        public string PretendedValue { get; set; }

        /// <summary>Gets or sets the parent attribute's value the typed value is looked up under (null: the parent's current value).</summary>
        public string ParentForPretendedValue { get; set; }

        /// <summary>Gets or sets whether the typed value may match the start of a lookup value only.</summary>
        public bool PartialSearch { get; set; }

        public bool ValidateAfterSet { get; set; }

        /// <summary>Gets or sets whether the lookup dialog opens when the typed value matches no lookup value.</summary>
        public bool OpenLookupIfDoesNotExist { get; set; }

        public CancellationToken CancellationToken { get; set; }
    }
}
