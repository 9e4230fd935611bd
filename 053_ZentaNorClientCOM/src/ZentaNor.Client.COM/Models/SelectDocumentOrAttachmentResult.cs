/*
 * Holds the result of a document or attachment selection as an object that is created empty and
 * filled once the selection finishes. InitializeResult sets the result code and both collections,
 * then moves the result to the ready state through BaseOperationResult. Until then, both
 * collections are null.
 */
namespace ZentaNor.Client.COM.Models
{
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.ComVisible(true)]
    [global::System.Runtime.InteropServices.ClassInterface(global::System.Runtime.InteropServices.ClassInterfaceType.None)]
    [global::System.Runtime.InteropServices.ComDefaultInterface(typeof(global::ZentaNor.Client.COM.Interfaces.ISelectDocumentOrAttachmentResult))]
    [global::System.Runtime.InteropServices.Guid("571DDBD6-7187-4607-8943-83FDF38FB6D2")]
    [global::System.Runtime.InteropServices.ProgId("ZentaNor.SelectDocumentOrAttachmentResult")]
    public class SelectDocumentOrAttachmentResult : global::ZentaNor.Client.COM.Models.BaseOperationResult, global::ZentaNor.Client.COM.Interfaces.ISelectDocumentOrAttachmentResult
    {
        public global::ZentaNor.Client.COM.Interfaces.IDocumentInfoCollection SelectedDocuments { get; private set; }

        public global::ZentaNor.Client.COM.Interfaces.IDocumentAttachmentInfoCollection SelectedAttachments { get; private set; }

        public void InitializeResult(ExtensibilityResult result, global::ZentaNor.Client.COM.Interfaces.IDocumentInfoCollection selectedDocuments, global::ZentaNor.Client.COM.Interfaces.IDocumentAttachmentInfoCollection selectedAttachments)
        {
            Result = (int)result;
            SelectedDocuments = selectedDocuments;
            SelectedAttachments = selectedAttachments;

            // Runs after every field is assigned, so the ready state follows the new values rather
            // than coming before them.
            SetResultReadyState();
        }
    
        public override string ToString()
        {
            // Prints ResultReady next to the values, so output taken before InitializeResult shows
            // null collections beside the ready state.
            return string.Format("ResultReady: {0}, Result: {1}, SelectedDocuments: {2}, SelectedAttachments: {3}", ResultReady, (ExtensibilityResult)Result, SelectedDocuments, SelectedAttachments);
        }
    }

}
