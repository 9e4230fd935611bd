/*
 * Result object for a profile edit built on BaseOperationResult: InitializeResult stores the
 * outcome, document identifier and profile attributes, then marks the result ready. The properties
 * have private setters, so only this class can change them.
 */
using System;
using System.Runtime.InteropServices;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.COM.Models
{
    [Serializable]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IEditProfileResult))]
    [Guid("40BF3C42-A8A5-4875-B7FD-3F18C38673DB")]
    [ComVisible(true)]
    [ProgId("ZentaNor.EditProfileResult")]
    public class EditProfileResult : BaseOperationResult, IEditProfileResult
    {
        public string DocumentId { get; private set; }
        public IProfileAttributesCollection ProfileAttributes { get; private set; }

        public void InitializeResult(ExtensibilityResult result, string documentId, IProfileAttributesCollection profileAttributes)
        {
            Result = (int)result;
            DocumentId = documentId;
            ProfileAttributes = profileAttributes;
            // This is called after all three values are assigned, so any new field assignment
            // belongs above it.
            SetResultReadyState();
        }

        public override string ToString()
        {
            return $"Result: {(ExtensibilityResult)Result}, DocumentId: {DocumentId}; ProfileAttributes: {ProfileAttributes}, ResultReady: {ResultReady}";
        }

    }
}
