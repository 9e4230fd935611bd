/*
 * Holds a profile selection outcome that is created empty and filled later. InitializeResult
 * stores the result, cabinet id and attribute collection and only then sets the ready state
 * inherited from BaseOperationResult.
 */
using System;
using System.Runtime.InteropServices;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.COM.Models
{
    [Serializable]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IProfileSelectionResult))]
    [Guid("DE60003B-5083-4D8B-9FD4-0D67A91A6562")]
    [ProgId("ZentaNor.ProfileSelectionResult")]
    public class ProfileSelectionResult : BaseOperationResult, IProfileSelectionResult
    {
        /// <summary>
        /// Gets a cabinet name.
        /// </summary>
        public string CabinetId { get; private set; }

        /// <summary>
        /// Gets the profile attributes.
        /// </summary>
        public IProfileAttributesCollection ProfileAttributes { get; private set; }

        public void InitializeResult(ExtensibilityResult result,
            string cabinetId,
            IProfileAttributesCollection profileAttributes)
        {
            Result = (int)result;
            // The collection is kept by reference; this object does not clone it.
            ProfileAttributes = profileAttributes;
            CabinetId = cabinetId;

            // Runs after all three values are stored.
            SetResultReadyState();
        }

        public override string ToString()
        {
            // Readiness is printed at the end of the line, after the selection values.
            return
                $"{nameof(Result)}: {(ExtensibilityResult)Result}, {nameof(CabinetId)}: {CabinetId}, {nameof(ProfileAttributes)}: {ProfileAttributes}, {nameof(ResultReady)}: {ResultReady}";
        }
    }
}
