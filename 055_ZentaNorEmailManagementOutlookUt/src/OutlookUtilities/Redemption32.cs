/*
 * Lists the kinds of message store as an enum that COM interop can match to the type library's
 * enum through its Guid and TypeIdentifier attributes.
 */
namespace Redemption
{
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;

    [Guid("AA3C3922-10BE-4DF1-B005-AA57468B63BB"), TypeIdentifier("2D5E2D34-BED5-4B9F-9793-A31E26E6806E", "Redemption.TxStoreKind")]
    public enum TxStoreKind
    {
        /// <summary>
        /// Members take implicit values from zero in order, so reordering them changes the numbers
        /// exchanged over COM.
        /// </summary>
        skUnknown,
        skPstAnsi,
        skPstUnicode,
        skPrimaryExchangeMailbox,
        skDelegateExchangeMailbox,
        skPublicFolders,
        skBCM,
        skIMAP4,
        skHotmail,
        skEAS,
    }
}
