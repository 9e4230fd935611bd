/*
 * A second group of repository feature bit flags held in a uint, where each member is None or a
 * single bit. Bit 0 and bits 19 to 30 are named only as Reserved placeholders.
 */
using System;

namespace ZentaNor.Rest.Contracts.Enums.V2
{
    [Flags]
    public enum RepositoryOptions2 : uint
    {
        None = 0,
        Reserved1 = (1 << 0),
        DocumentRetention = (1 << 1),
        AllowJumboFolders = (1 << 2),
        DocumentReview = (1 << 3),
        FederatedIdentity = (1 << 4),
        BasicEdition = (1 << 5),
        ConsolidatedMembershipCount = (1 << 6),
        ExpirationWarningMessageSent = (1 << 7),
        ExpirationFinalMessageSent = (1 << 8),
        AdvancedSearch = (1 << 9),
        NoSecondary = (1 << 10),
        Reserved2 = (1 << 15),
        ConvertToPdf = (1 << 12),
        ImageProcessing = (1 << 13),
        NDSyncWipe = (1 << 14),
        CollaborationSpaces = (1 << 15),
        NdSyncDisable = (1 << 16),
        ExternalUsersIgnoreIPRange = (1 << 17),
        DynamicAttributes = (1 << 18),
        Reserved3 = (1 << 19),
        Reserved4 = (1 << 20),
        Reserved5 = (1 << 21),
        Reserved6 = (1 << 22),
        Reserved7 = (1 << 23),
        Reserved8 = (1 << 24),
        Reserved9 = (1 << 25),
        Reserved10 = (1 << 26),
        Reserved11 = (1 << 27),
        Reserved12 = (1 << 28),
        Reserved13 = (1 << 29),
        Reserved14 = (1 << 30),
        /// <summary>
        /// The u suffix is needed because 1 &lt;&lt; 31 as an int constant is negative and cannot
        /// convert to the uint base type.
        /// </summary>
        DoNotUse = (1u << 31)
    }
}
