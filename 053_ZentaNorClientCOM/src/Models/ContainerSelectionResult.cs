/*
 * Reports a container selection to COM callers. InitializeResult stores the result code, the
 * container path, the cabinet and container ids and the profile attributes, and only afterwards
 * sets ResultReady.
 */
using System;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Models
{
    [Serializable]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("AD4430FF-BB8B-4A83-AE02-67BE6FE0B4A9")]
    [ProgId("ZentaNor.ContainerSelectionResult")]
    [ComDefaultInterface(typeof(Interfaces.IContainerSelectionResult))]
    public class ContainerSelectionResult : BaseOperationResult, Interfaces.IContainerSelectionResult
    {
        public string ContainerPath { get; private set; }
        public string CabinetId { get; private set; }
        public string ContainerId { get; private set; }
        public Interfaces.IProfileAttributesCollection ProfileAttributes { get; private set; }

        /// <summary>
        /// Hidden from COM, so only .NET code can fill the result. COM clients can only read the
        /// properties, whose setters are private.
        /// </summary>
        [ComVisible(false)]
        public void InitializeResult(ExtensibilityResult result, string containerPath, string cabinetId,
            string containerId, Interfaces.IProfileAttributesCollection attributes)
        {
            Result = (int) result;
            ContainerPath = containerPath;
            CabinetId = cabinetId;
            ContainerId = containerId;
            ProfileAttributes = attributes;
            SetResultReadyState();
        }

        public override string ToString()
        {
            // Result is cast back to ExtensibilityResult so the text shows the member name.
            // ProfileAttributes prints through its own ToString, and a null collection prints as
            // empty text.
            return
                $"ResultReady: {ResultReady}; Result: {(ExtensibilityResult) Result}, ContainerPath: {ContainerPath}, CabinetId : {CabinetId}, ContainerId: {ContainerId}, ProfileAttributes: {ProfileAttributes}";
        }
    }
}
