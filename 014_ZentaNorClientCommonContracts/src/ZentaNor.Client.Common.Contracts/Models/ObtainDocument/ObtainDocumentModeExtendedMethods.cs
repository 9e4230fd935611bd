/*
 * Extension methods that classify an ObtainDocumentMode. They report which echoing file state it
 * implies, whether it creates a new version, and whether it skips checkout.
 */
namespace ZentaNor.Client.Common.Contracts.Models.ObtainDocument
{
    using Client.COM.States;

    public static class ObtainDocumentModeExtendedMethods
    {
        /// <summary>
        /// ReadOnly and AttachToEmail give ReadOnly, and the no-checkout and unsupported-extension
        /// modes give Offline. Every other mode, including any added later, falls through to
        /// Checkout.
        /// </summary>
        public static EchoingFileState GetFileStateForObtainMode(this ObtainDocumentMode obtainDocumentMode)
        {
            switch (obtainDocumentMode)
            {
                case ObtainDocumentMode.ReadOnly:
                case ObtainDocumentMode.AttachToEmail:
                    return EchoingFileState.ReadOnly;

                case ObtainDocumentMode.DoNotCheckoutDocument:
                case ObtainDocumentMode.DownloadDocumentWithUnsupportedExtension:
                case ObtainDocumentMode.CreateNewVersionForDocumentWithUnsupportedExtension:
                    return EchoingFileState.Offline;

                default:
                    return EchoingFileState.Checkout;
            }
        }

        /// <summary>
        /// Returns true for OpenAsNewVersion, CreateCopy and
        /// CreateNewVersionForDocumentWithUnsupportedExtension. The last of these is also a
        /// no-checkout mode.
        /// </summary>
        public static bool IsCreateNewVersionObtainMode(this ObtainDocumentMode obtainDocumentMode)
        {
            return obtainDocumentMode == ObtainDocumentMode.OpenAsNewVersion
                || obtainDocumentMode == ObtainDocumentMode.CreateCopy
                || obtainDocumentMode == ObtainDocumentMode.CreateNewVersionForDocumentWithUnsupportedExtension;
        }

        /// <summary>
        /// Returns true for exactly the three modes that map to Offline in
        /// GetFileStateForObtainMode. The two methods therefore stay consistent only if they are
        /// edited together.
        /// </summary>
        public static bool IsObtainModeWithoutCheckout(this ObtainDocumentMode obtainDocumentMode)
        {
            switch (obtainDocumentMode)
            {
                case ObtainDocumentMode.DoNotCheckoutDocument:
                case ObtainDocumentMode.DownloadDocumentWithUnsupportedExtension:
                    return true;
            }

            return obtainDocumentMode == ObtainDocumentMode.CreateNewVersionForDocumentWithUnsupportedExtension;
        }
    }
}
