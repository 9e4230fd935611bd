/*
 * Event argument reporting the outcome of a delete-shell operation. It holds an
 * ExtensibilityResult stored as an int and a flag for whether the shell deletion took place, both
 * fixed by the constructor.
 */
using System;
using System.Runtime.InteropServices;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.COM.Models
{
    [Guid("E517CA5F-C5F9-4317-9FCC-D53511DED062")]
    [ProgId("ZentaNor.DocumentDeletedShellResultEventArg")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IDocumentDeletedShellEventArg))]
    [ComVisible(true)]
    [Serializable]
    public class DocumentDeletedShellEventArg : IDocumentDeletedShellEventArg
    {
        public DocumentDeletedShellEventArg(ExtensibilityResult result,
            bool isDeletedShellOccured)
        {
            // The enum is kept as its int value so COM callers get a plain integer. ToString casts
            // it back, so logs show the member name instead of the number.
            Result = (int)result;
            IsDeletedShellOccured = isDeletedShellOccured;
        }

        public int Result {
            get; private set; }

        public bool IsDeletedShellOccured {
            get; private set; }

        public override string ToString()
        {
            return $"Result: {(ExtensibilityResult)Result}, " +
                $"IsDeletedShellOccured: {IsDeletedShellOccured};";
        }
    }
}
