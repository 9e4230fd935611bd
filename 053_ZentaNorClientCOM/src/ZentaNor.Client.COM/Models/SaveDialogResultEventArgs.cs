using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Models
{
    /// <summary>
    /// Result of the ZentaNor Save As dialog shown from an add-in, handed to the add-in events (<c>NdSaveDialogResultEvent</c>).
    /// </summary>
    [System.Serializable]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    [Guid("5E5797D4-C89F-40C2-8F62-E66FBC16AA77")]
    [ProgId("ZentaNor.SaveDialogResultEventArgs")]
    public class SaveDialogResultEventArgs
    {
        /// <summary>
        /// Result of the dialog.
        /// </summary>
        public int Result { get; set; }

        /// <summary>
        /// Name of the saved file.
        /// </summary>
        public string FileName { get; set; }
    }
}
