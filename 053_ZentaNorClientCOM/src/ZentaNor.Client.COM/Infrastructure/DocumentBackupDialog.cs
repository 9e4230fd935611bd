/*
 * Lets COM clients show a dialog for a document backup file, with DocumentBackupDialogResultEvent
 * and CheckResult for its outcome. Every member forwards to one implementation object, which is
 * also given the sign-in context.
 */
namespace ZentaNor.Client.COM.Infrastructure
{
    using System.Runtime.InteropServices;
    using Interfaces;

    [Guid("3463483D-577E-4E69-BE31-51FEAB962958")]
    [ProgId("ZentaNor.DocumentBackupDialog")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(IDocumentBackupDialogEvents))]
    public class DocumentBackupDialog : StandardOleMarshalObject, IDocumentBackupDialog
    {
        [ComVisible(false)]
        public IDocumentBackupDialogImpl DocumentBackupDialogImpl { get; set; }

        public DocumentBackupDialog(IDocumentBackupDialogImpl documentBackupDialogImpl)
        {
            DocumentBackupDialogImpl = documentBackupDialogImpl;
        }

        public event BackupDialogResultEventHandler DocumentBackupDialogResultEvent
        {
            add => DocumentBackupDialogImpl.DocumentBackupDialogResultEvent += value;
            remove => DocumentBackupDialogImpl.DocumentBackupDialogResultEvent -= value;
        }

        public void SetAuthorizationContext(IAuthorizationContext context)
        {
            DocumentBackupDialogImpl.SetAuthorizationContext(context);
        }

        public IDocumentBackupDialogResult CheckResult()
        {
            return DocumentBackupDialogImpl.CheckResult();
        }

        /// <summary>
        /// version defaults to 0 when omitted and, like the raw window handle and raiseEvent, is
        /// passed through unchanged.
        /// </summary>
        public void Show(string backupFilePath, string documentName, int version = 0, object parentWindowHandle = null, bool raiseEvent = true)
        {
            DocumentBackupDialogImpl.Show(backupFilePath, documentName, version, parentWindowHandle, raiseEvent);
        }
    }
}
