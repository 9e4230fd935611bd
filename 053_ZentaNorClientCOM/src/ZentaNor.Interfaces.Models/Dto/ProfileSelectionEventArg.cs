/*
 * Immutable COM event payload for a profile selection, carrying the outcome, cabinet id and chosen
 * attributes, all fixed in the constructor.
 */
using System;
using System.Runtime.InteropServices;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.COM.Models
{
    [Serializable]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IProfileSelectionEventArg))]
    [Guid("AA24360D-9BC3-4B7B-A9EB-3AAD6E021360")]
    [ProgId("ZentaNor.ProfileSelectionEventArg")]
    public class ProfileSelectionEventArg : IProfileSelectionEventArg
    {
        public ProfileSelectionEventArg(ExtensibilityResult result, string cabinetId, IProfileAttributesCollection attributes)
        {
            Result = (int)result;
            CabinetId = cabinetId;
            // The attributes collection is stored by reference, not copied, so changes made to it
            // afterwards appear here and in ToString.
            ProfileAttributes = attributes;
        }

        public int Result { get; private set; }

        public string CabinetId { get; private set; }

        public IProfileAttributesCollection ProfileAttributes { get; private set; }

        public override string ToString()
        {
            // The attributes print through the collection's own ToString, which for a
            // ProfileAttributesCollection gives an index and value per entry.
            return
                $"{nameof(Result)}: {(ExtensibilityResult) Result}, {nameof(CabinetId)}: {CabinetId}, {nameof(ProfileAttributes)}: {ProfileAttributes}";
        }
    }
}
