/*
 * Result object of the upload document dialog, exposed to COM through IUploadDocumentDialogResult.
 * It inherits the Result code and the ready state from BaseOperationResult. InitializeResult
 * stores the enum result as its integer value together with the document info, and only then calls
 * SetResultReadyState.
 */
namespace ZentaNor.Client.COM.Models
{
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.ComVisible(true)]
    [global::System.Runtime.InteropServices.ClassInterface(global::System.Runtime.InteropServices.ClassInterfaceType.None)]
    [global::System.Runtime.InteropServices.ComDefaultInterface(typeof(global::ZentaNor.Client.COM.Interfaces.IUploadDocumentDialogResult))]
    [global::System.Runtime.InteropServices.Guid("CAB70422-28D0-41A8-B32D-81A15AA4AB08")]
    [global::System.Runtime.InteropServices.ProgId("ZentaNor.UploadDocumentDialogResult")]
    public class UploadDocumentDialogResult : global::ZentaNor.Client.COM.Models.BaseOperationResult, global::ZentaNor.Client.COM.Interfaces.IUploadDocumentDialogResult
    {
        public global::ZentaNor.Client.COM.Interfaces.IDocumentInfo3 DocumentInfo { get; private set; }

        public void InitializeResult(ExtensibilityResult result, global::ZentaNor.Client.COM.Interfaces.IDocumentInfo3 documentInfo)
        {
            Result = (int)result;
            DocumentInfo = documentInfo;

            // Called last, so Result and DocumentInfo are already assigned when the ready state is
            // set.
            SetResultReadyState();
        }
    }
}
