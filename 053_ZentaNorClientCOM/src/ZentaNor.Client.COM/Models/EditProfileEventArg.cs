/*
 * Immutable event payload for a profile edit, carrying the result code, the document identifier
 * and its profile attributes, all fixed by the constructor and exposed to COM through
 * IEditProfileEventArg.
 */
using System;
using System.Runtime.InteropServices;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.COM.Models
{
    [Serializable]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IEditProfileEventArg))]
    [Guid("77148CCB-E1EB-4727-93B1-9481B55FF699")]
    [ComVisible(true)]
    [ProgId("ZentaNor.EditProfileEventArg")]
    public class EditProfileEventArg : IEditProfileEventArg
    {
        public EditProfileEventArg(ExtensibilityResult result, string documentId, IProfileAttributesCollection attributes)
        {
            Result = (int)result;
            DocumentId = documentId;
            ProfileAttributes = attributes;
        }

        public int Result { get; private set; }
        public string DocumentId { get; private set; }
        public IProfileAttributesCollection ProfileAttributes { get; private set; }

        public override string ToString()
        {
            // Result is cast back to ExtensibilityResult so the summary shows the enum name rather
            // than the stored number, and the attributes print through their own ToString.
            return $"Result: {(ExtensibilityResult)Result}, DocumentId: {DocumentId}; ProfileAttributes: {ProfileAttributes}";
        }

    }
}
