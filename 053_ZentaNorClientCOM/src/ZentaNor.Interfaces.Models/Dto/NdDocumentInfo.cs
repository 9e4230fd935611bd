using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Models
{
    /// <summary>
    /// Document info.
    /// </summary>
    [System.Serializable]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    [Guid("3BBCC1C4-3C6E-38F5-B561-0C9706ED5F35")]
    [ProgId("ZentaNor.NdDocumentInfo")]
    [System.Obsolete("Use only in IRenviDexAddInUtilities and IEchoingDataService(Add-in extensibility).")]
    public class NdDocumentInfo
    {
        /// <summary>
        /// Document ID.
        /// </summary>
        public string Identifier;

        /// <summary>
        /// Cabinet ID.
        /// </summary>
        public string Cabinet;

        public int Version;
        public string FileName;
        public System.DateTime LastModified;

        /// <summary>
        /// User who created document.
        /// </summary>
        public string CreatedBy;

        /// <summary>
        /// Profile attribute collection.
        /// </summary>
        public NdProfileAttributesCollection ProfileAttributes;

        public override string ToString()
        {
            // ProfileAttributes is printed through its own ToString, and a null reference or
            // string field prints as empty text.
            return
                $"{nameof(Identifier)}: {Identifier}, {nameof(Cabinet)}: {Cabinet}, {nameof(Version)}: {Version}, {nameof(FileName)} : {FileName}, {nameof(LastModified)}: {LastModified} {nameof(CreatedBy)}: {CreatedBy}, {nameof(ProfileAttributes)}: {ProfileAttributes}";
        }
    }
}
