/*
 * Immutable event payload that reports the backup dialog's outcome and backup file path to COM
 * clients through IDocumentBackupDialogResultEventArg; both values are fixed in the constructor.
 */
using System;
using System.Runtime.InteropServices;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.COM.Models
{
    [Serializable]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IDocumentBackupDialogResultEventArg))]
    [Guid("D2B4FA8E-2059-4338-818E-EDE1E91672C0")]
    [ComVisible(true)]
    [ProgId("ZentaNor.DocumentBackupDialogResultEventArg")]
    public class DocumentBackupDialogResultEventArg : IDocumentBackupDialogResultEventArg
    {
        public DocumentBackupDialogResultEventArg(ExtensibilityResult result, string backupFilePath)
        {
            // The result is stored as an int, so COM sees a numeric code rather than the .NET
            // enum.
            Result = (int)result;
            BackupFilePath = backupFilePath;
        }

        public int Result { get; private set; }
        public string BackupFilePath { get; private set; }
    }
}
