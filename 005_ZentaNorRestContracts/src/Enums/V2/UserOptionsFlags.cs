/*
 * User option bit flags on a uint base so that bit 31 fits; bits 5 and 12 have no name.
 */
using System;

namespace ZentaNor.Rest.Contracts.Enums.V2
{
    [Flags]
    public enum UserOptionsFlags : uint
    {
        None = 0,
        CreateShareFolder = (1 << 0),
        AdvancedSearch = (1 << 1),
        PdfStreaming = (1 << 2),
        NameDisplayOrder = (1 << 3),
        Blackberry = (1 << 4),
        RecentWorkspaces = (1 << 6),
        RestrictInBoundMail = (1 << 7),
        DisallowInBoundMail = (1 << 8),
        SortLookupByDescription = (1 << 9),
        SearchSortOne = (1 << 10),
        SearchSortTwo = (1 << 11),
        ShowMyCabinet = (1 << 13),
        SearchSortPersonalized = (1 << 14),

        #region OI_MUST_BE_ON = (1<<31)
        /// <summary>
        /// The 1u is required: as an int, 1 &lt;&lt; 31 is negative and would not convert to the
        /// uint base.
        /// </summary>
        MustNotUse = (1u << 31)
        #endregion
    }

}
