/*
 * Event argument that reports the outcome of the upload document dialog to COM clients through
 * IUploadDocumentDialogResultEventArg. Unlike UploadDocumentDialogResult, it has no ready state:
 * the constructor fixes the result code and the document info, and both stay read-only.
 */
namespace ZentaNor.Client.COM.Models
{
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.ComVisible(true)]
    [global::System.Runtime.InteropServices.ClassInterface(global::System.Runtime.InteropServices.ClassInterfaceType.None)]
    [global::System.Runtime.InteropServices.ComDefaultInterface(typeof(global::ZentaNor.Client.COM.Interfaces.IUploadDocumentDialogResultEventArg))]
    [global::System.Runtime.InteropServices.Guid("42EC7950-E4F9-467D-BBA8-6B466C5D73C3")]
    [global::System.Runtime.InteropServices.ProgId("ZentaNor.UploadDocumentDialogResultEventArg")]
    public class UploadDocumentDialogResultEventArg : global::ZentaNor.Client.COM.Interfaces.IUploadDocumentDialogResultEventArg
    {
        public UploadDocumentDialogResultEventArg(ExtensibilityResult result, global::ZentaNor.Client.COM.Interfaces.IDocumentInfo3 documentInfo)
        {
            // The enum is stored as its underlying integer, so COM clients receive a plain int.
            Result = (int)result;
            DocumentInfo = documentInfo;
        }

        public int Result { get; private set; }

        public global::ZentaNor.Client.COM.Interfaces.IDocumentInfo3 DocumentInfo { get; private set; }
    }
}
