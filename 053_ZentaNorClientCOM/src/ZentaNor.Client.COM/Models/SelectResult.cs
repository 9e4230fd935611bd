/*
 * Holds the result of a document selection as an object that is created empty and filled by
 * InitializeResult when the selection ends. It extends BaseOperationResult, which supplies Result,
 * ResultReady and SetResultReadyState.
 */
namespace ZentaNor.Client.COM.Models
{
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.ComVisible(true)]
    [global::System.Runtime.InteropServices.ClassInterface(global::System.Runtime.InteropServices.ClassInterfaceType.None)]
    [global::System.Runtime.InteropServices.ComDefaultInterface(typeof(global::ZentaNor.Client.COM.Interfaces.ISelectResult))]
    [global::System.Runtime.InteropServices.Guid("50BE522F-F818-42E2-ACC6-C7FAE0BA65AF")]
    [global::System.Runtime.InteropServices.ProgId("ZentaNor.SelectResult")]
    public class SelectResult : global::ZentaNor.Client.COM.Models.BaseOperationResult, global::ZentaNor.Client.COM.Interfaces.ISelectResult
    {
        public global::ZentaNor.Client.COM.Interfaces.IDocumentInfoCollection SelectedDocuments { get; private set; }

        public void InitializeResult(ExtensibilityResult result, global::ZentaNor.Client.COM.Interfaces.IDocumentInfoCollection selectedDocuments)
        {
            Result = (int)result;
            // Stores the collection reference as given; null is accepted and stays null.
            SelectedDocuments = selectedDocuments;

            // Comes last so the ready state is set only after both values are assigned.
            SetResultReadyState();
        }
    
        public override string ToString()
        {
            return string.Format("ResultReady: {0}, Result: {1}, SelectedDocuments: {2}", ResultReady, (ExtensibilityResult)Result, SelectedDocuments);
        }
    }

}
