/*
 * Result of the document backup dialog, holding a numeric outcome and the backup file path on top
 * of BaseOperationResult.
 */
using System;
using System.Runtime.InteropServices;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.COM.Models
{
    [Serializable]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IDocumentBackupDialogResult))]
    [Guid("5CA540DB-9527-4426-90C0-510DD4F875BC")]
    [ComVisible(true)]
    [ProgId("ZentaNor.DocumentBackupDialogResult")]
    public class DocumentBackupDialogResult : BaseOperationResult, IDocumentBackupDialogResult
    {
        public string BackupFilePath { get; private set; }

        /// <summary>
        /// ComVisible(false) hides this method from COM, so only .NET code can fill the result; it
        /// marks the result ready after storing both values.
        /// </summary>
        [ComVisible(false)]
        public void InitializeResult(ExtensibilityResult result, string backupFilePath)
        {
            Result = (int)result;
            BackupFilePath = backupFilePath;
            SetResultReadyState();
        }

        public override string ToString()
        {
            return $"Result: {(ExtensibilityResult)Result}, Backup file path: {BackupFilePath}";
        }
    }
}
