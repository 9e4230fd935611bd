/*
 * Passes the outcome of a selection of documents and attachments to event handlers as a result
 * code and the two chosen collections. The properties are get-only and set in the constructor, so
 * neither the code nor the collection references can be replaced afterwards. The collections
 * themselves stay as changeable as their own types allow.
 */
namespace ZentaNor.Client.COM.Models
{
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.ComVisible(true)]
    [global::System.Runtime.InteropServices.ClassInterface(global::System.Runtime.InteropServices.ClassInterfaceType.None)]
    [global::System.Runtime.InteropServices.ComDefaultInterface(typeof(global::ZentaNor.Client.COM.Interfaces.ISelectDocumentOrAttachmentEventArg))]
    [global::System.Runtime.InteropServices.Guid("D2EF4757-C7B5-4AE8-A58A-223AD46124F7")]
    [global::System.Runtime.InteropServices.ProgId("ZentaNor.SelectDocumentOrAttachmentEventArg")]
    public class SelectDocumentOrAttachmentEventArg : global::ZentaNor.Client.COM.Interfaces.ISelectDocumentOrAttachmentEventArg
    {
        public SelectDocumentOrAttachmentEventArg(ExtensibilityResult result, global::ZentaNor.Client.COM.Interfaces.IDocumentInfoCollection selectedDocuments, global::ZentaNor.Client.COM.Interfaces.IDocumentAttachmentInfoCollection selectedAttachments)
        {
            // The enum is kept as an int for COM; ToString converts it back so the output shows
            // the member name.
            Result = (int)result;
            SelectedDocuments = selectedDocuments;
            SelectedAttachments = selectedAttachments;
        }

        public int Result { get; }

        public global::ZentaNor.Client.COM.Interfaces.IDocumentInfoCollection SelectedDocuments { get; }

        public global::ZentaNor.Client.COM.Interfaces.IDocumentAttachmentInfoCollection SelectedAttachments { get; }
        
        public override string ToString()
        {
            // Each collection is printed with its own ToString, and a null one prints as empty
            // text.
            return string.Format("Result: {0}, SelectedDocuments: {1}, SelectedAttachments: {2}", (ExtensibilityResult)Result, SelectedDocuments, SelectedAttachments);
        }
    }

}
