/*
 * Carries details about a document with unsaved changes: a result code, the document id, version
 * number and label, the document and backup paths, and the original profile attributes. All
 * properties can be freely set, and AutoDual exposes them to COM through a generated class
 * interface.
 */
namespace ZentaNor.Client.COM.Models
{
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.ComVisible(true)]
    [global::System.Runtime.InteropServices.ClassInterface(global::System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    [global::System.Runtime.InteropServices.Guid("0F525408-4E8D-4B76-B98A-84A9C8F403CD")]
    [global::System.Runtime.InteropServices.ProgId("ZentaNor.UnsavedChangesResultEventArgs")]
    public class UnsavedChangesResultEventArgs
    {
        public int Result { get; set; }

        public string DocumentId { get; set; }

        public int DocumentVersionNumber { get; set; }

        public string DocumentVersionLabel { get; set; }

        public string DocumentPath { get; set; }

        public string BackupPath { get; set; }

        public Models.NdProfileAttributesCollection OriginalProfileAttributes { get; set; }
    }

}
