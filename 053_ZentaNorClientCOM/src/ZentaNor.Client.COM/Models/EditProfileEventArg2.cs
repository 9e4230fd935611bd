/*
 * Event argument reporting the outcome of a profile edit for one document. It keeps the
 * ExtensibilityResult as an int and the document identifier, both fixed at construction.
 */
using System;
using System.Runtime.InteropServices;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.COM.Models
{
    [Guid("4C7A102D-17EC-4594-BCA7-9DFED5F218DF")]
    [ProgId("ZentaNor.EditProfileEventArg2")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IEditProfileEventArg2))]
    [ComVisible(true)]
    [Serializable]
    public class EditProfileEventArg2 : IEditProfileEventArg2
    {
        public EditProfileEventArg2(
            ExtensibilityResult result, 
            string documentId)
        {
            Result = (int)result;
            DocumentId = documentId;
        }

        public int Result { get; private set; }

        public string DocumentId { get; private set; }
        
        public override string ToString()
        {
            // Result is cast back to ExtensibilityResult so the log shows the member name. A null
            // DocumentId prints as empty text.
            return $"Result: {(ExtensibilityResult)Result}, " +
                $"DocumentId: {DocumentId};";
        }
    }
}
