/*
 * Holds the answer to a save with sub-versioning as a result object that starts empty and is
 * filled later through InitializeResult. Result, ResultReady and SetResultReadyState come from
 * BaseOperationResult. The file names and document details here have private setters, so
 * InitializeResult is the only way to change them.
 */
namespace ZentaNor.Client.COM.Models
{
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.ComVisible(true)]
    [global::System.Runtime.InteropServices.ClassInterface(global::System.Runtime.InteropServices.ClassInterfaceType.None)]
    [global::System.Runtime.InteropServices.ComDefaultInterface(typeof(global::ZentaNor.Client.COM.Interfaces.ISaveWithSubVersioningResult))]
    [global::System.Runtime.InteropServices.Guid("4B74B2F1-B4E5-4145-A21B-BE1F33ED432A")]
    [global::System.Runtime.InteropServices.ProgId("ZentaNor.SaveWithSubVersioningResult")]
    public class SaveWithSubVersioningResult : global::ZentaNor.Client.COM.Models.BaseOperationResult, global::ZentaNor.Client.COM.Interfaces.ISaveWithSubVersioningResult
    {
        public string OriginalFileName { get; private set; }

        public string SavedFileName { get; private set; }

        public global::ZentaNor.Client.COM.Interfaces.IDocumentInfo3 DocumentInfo { get; private set; }

        public void InitializeResult(ExtensibilityResult result, string originalFileName, string savedFileName, DocumentInfo3 documentInfo)
        {
            Result = (int)result;
            OriginalFileName = originalFileName;
            SavedFileName = savedFileName;
            DocumentInfo = documentInfo;

            // This runs only after all four values are assigned, so the ready state is set once
            // the new values are in place. Calling InitializeResult again overwrites them and
            // repeats this step.
            SetResultReadyState();
        }
        
        public override string ToString()
        {
            return string.Format("ResultReady: {0}, Result: {1}, OriginalFileName: {2}, SavedFileName: {3}, DocumentInfo : {4}", ResultReady, (ExtensibilityResult)Result, OriginalFileName, SavedFileName, DocumentInfo);
        }
    }

}
