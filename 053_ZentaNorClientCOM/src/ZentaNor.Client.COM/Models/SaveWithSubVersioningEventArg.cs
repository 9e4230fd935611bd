/*
 * Carries the outcome of a save with sub-versioning to event handlers: a result code, the file
 * names before and after saving, and document details of the IDocumentInfo3 kind. It has the same
 * shape as SaveEventArg but takes DocumentInfo3, and every value is set once in the constructor.
 */
namespace ZentaNor.Client.COM.Models
{
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.ComVisible(true)]
    [global::System.Runtime.InteropServices.ClassInterface(global::System.Runtime.InteropServices.ClassInterfaceType.None)]
    [global::System.Runtime.InteropServices.ComDefaultInterface(typeof(global::ZentaNor.Client.COM.Interfaces.ISaveWithSubVersioningEventArg))]
    [global::System.Runtime.InteropServices.Guid("32C6CCAD-51A8-4A57-8B41-75A23B823E22")]
    [global::System.Runtime.InteropServices.ProgId("ZentaNor.SaveWithSubVersioningEventArg")]
    public class SaveWithSubVersioningEventArg : global::ZentaNor.Client.COM.Interfaces.ISaveWithSubVersioningEventArg
    {
        public SaveWithSubVersioningEventArg(ExtensibilityResult result, string originalFileName, string savedFileName, DocumentInfo3 documentInfo)
        {
            // Stored as an int so COM sees a plain number; ToString casts it back to
            // ExtensibilityResult to print the member name.
            Result = (int)result;
            OriginalFileName = originalFileName;
            SavedFileName = savedFileName;
            DocumentInfo = documentInfo;
        }

        public int Result { get; private set; }

        public string OriginalFileName { get; private set; }

        public string SavedFileName { get; private set; }

        public global::ZentaNor.Client.COM.Interfaces.IDocumentInfo3 DocumentInfo { get; private set; }
        
        public override string ToString()
        {
            // DocumentInfo is formatted through its own ToString, and a null one prints as empty
            // text.
            return string.Format("Result: {0}, OriginalFileName: {1}, SavedFileName : {2}, DocumentInfo: {3}", (ExtensibilityResult)Result, OriginalFileName, SavedFileName, DocumentInfo);
        }
    }

}
