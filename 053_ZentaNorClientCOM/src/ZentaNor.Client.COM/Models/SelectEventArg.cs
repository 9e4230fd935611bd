/*
 * Delivers the outcome of a document selection to event handlers as a result code and the selected
 * document collection. Both values are set in the constructor and have private setters, so a
 * handler can read them but not replace them.
 */
namespace ZentaNor.Client.COM.Models
{
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.ComVisible(true)]
    [global::System.Runtime.InteropServices.ClassInterface(global::System.Runtime.InteropServices.ClassInterfaceType.None)]
    [global::System.Runtime.InteropServices.ComDefaultInterface(typeof(global::ZentaNor.Client.COM.Interfaces.ISelectEventArg))]
    [global::System.Runtime.InteropServices.Guid("F6401F59-A75B-4C80-8D23-C6DF3025C463")]
    [global::System.Runtime.InteropServices.ProgId("ZentaNor.SelectEventArg")]
    public class SelectEventArg : global::ZentaNor.Client.COM.Interfaces.ISelectEventArg
    {
        public SelectEventArg(ExtensibilityResult result, global::ZentaNor.Client.COM.Interfaces.IDocumentInfoCollection selectedDocuments)
        {
            // Kept as an int so COM sees a number. ToString casts it back to ExtensibilityResult,
            // which prints the member name, or just the number for values outside the enum.
            Result = (int)result;
            SelectedDocuments = selectedDocuments;
        }

        public int Result { get; private set; }

        public global::ZentaNor.Client.COM.Interfaces.IDocumentInfoCollection SelectedDocuments { get; private set; }
        
        public override string ToString()
        {
            return string.Format("Result: {0}, SelectedDocuments: {1}", (ExtensibilityResult)Result, SelectedDocuments);
        }
    }

}
