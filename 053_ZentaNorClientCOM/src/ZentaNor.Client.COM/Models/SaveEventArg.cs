/*
 * Packages the outcome of a save as event data for COM clients: the result code, the file name
 * before and after saving, and the saved document's details. All values are fixed in the
 * constructor and have private setters, so a handler cannot change what it receives.
 */
namespace ZentaNor.Client.COM.Models
{
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.ComVisible(true)]
    [global::System.Runtime.InteropServices.ClassInterface(global::System.Runtime.InteropServices.ClassInterfaceType.None)]
    [global::System.Runtime.InteropServices.ComDefaultInterface(typeof(global::ZentaNor.Client.COM.Interfaces.ISaveEventArg))]
    [global::System.Runtime.InteropServices.Guid("B4CBA8FA-BF75-4126-AE16-618362F04869")]
    [global::System.Runtime.InteropServices.ProgId("ZentaNor.SaveEventArg")]
    public class SaveEventArg : global::ZentaNor.Client.COM.Interfaces.ISaveEventArg
    {
        public SaveEventArg(ExtensibilityResult result, string originalFileName, string savedFileName, DocumentInfo documentInfo)
        {
            // The enum is stored as its integer value so COM clients get a plain number. ToString
            // casts it back to print the member name, or just the number when it matches no
            // member.
            Result = (int)result;
            OriginalFileName = originalFileName;
            SavedFileName = savedFileName;
            DocumentInfo = documentInfo;
        }

        public int Result { get; private set; }

        public string OriginalFileName { get; private set; }

        public string SavedFileName { get; private set; }

        public global::ZentaNor.Client.COM.Interfaces.IDocumentInfo DocumentInfo { get; private set; }
        
        public override string ToString()
        {
            return string.Format("Result: {0}, OriginalFileName: {1}, SavedFileName : {2}, DocumentInfo: {3}", (ExtensibilityResult)Result, OriginalFileName, SavedFileName, DocumentInfo);
        }
    }

}
