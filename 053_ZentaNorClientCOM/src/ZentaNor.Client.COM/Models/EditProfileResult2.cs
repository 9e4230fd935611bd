/*
 * Result object for a profile edit. InitializeResult records the outcome code and the document
 * identifier, then sets the ready state inherited from BaseOperationResult.
 */
using System;
using System.Runtime.InteropServices;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.COM.Models
{
    [Guid("E887AE64-EBE9-46A3-8B37-DE6F98A0E3D4")]
    [ProgId("ZentaNor.EditProfileResult2")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IEditProfileResult2))]
    [ComVisible(true)]
    [Serializable]
    public class EditProfileResult2 : BaseOperationResult, IEditProfileResult2
    {
        public string DocumentId { get; private set; }

        public IProfileAttributesCollection ProfileAttributes { get; private set; }

        public void InitializeResult(
            ExtensibilityResult result,
            string documentId)
        {
            Result = (int)result;
            DocumentId = documentId;
            SetResultReadyState();
        }

        public override string ToString()
        {
            // Prints Result as its enum name, the document id and the inherited ResultReady flag.
            return $"Result: {(ExtensibilityResult)Result}, " +
                $"DocumentId: {DocumentId}; " +
                $"ResultReady: {ResultReady}";
        }
    }
}
