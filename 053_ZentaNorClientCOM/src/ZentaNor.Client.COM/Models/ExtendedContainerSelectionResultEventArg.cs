/*
 * Immutable event payload that carries the same six values as ExtendedContainerSelectionResult
 * (result, container path, cabinet and container identifiers, file name and profile attributes).
 * The constructor fixes them and COM clients read them through
 * IExtendedContainerSelectionResultEventArg. It does not derive from BaseOperationResult and has
 * no ready state.
 */
using System;
using System.Runtime.InteropServices;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.COM.Models
{
    [Serializable]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IExtendedContainerSelectionResultEventArg))]
    [Guid("ADABC39F-7F47-410F-9A9E-633A4A4C7BFA")]
    [ComVisible(true)]
    [ProgId("ZentaNor.ExtendedContainerSelectionResultEventArg")]
    public class ExtendedContainerSelectionResultEventArg : IExtendedContainerSelectionResultEventArg
    {
        /// <summary>
        /// Four of these arguments are strings in a row, so swapping cabinetId and containerId at a
        /// call site still compiles; keep the order containerPath, cabinetId, containerId,
        /// fileName.
        /// </summary>
        public ExtendedContainerSelectionResultEventArg(ExtensibilityResult result, string containerPath, string cabinetId, string containerId, string fileName, IProfileAttributesCollection profileAttributes)
        {
            Result = (int)result;
            ContainerPath = containerPath;
            CabinetId = cabinetId;
            ContainerId = containerId;
            FileName = fileName;
            ProfileAttributes = profileAttributes;
        }

        public int Result { get; private set; }
        public string ContainerPath { get; private set; }
        public string CabinetId { get; private set; }
        public string ContainerId { get; private set; }
        public string FileName { get; private set; }
        public IProfileAttributesCollection ProfileAttributes { get; private set; }

        public override string ToString()
        {
            return $"Result: {(ExtensibilityResult)Result}, ContainerPath: {ContainerPath}, CabinetId : {CabinetId}, ContainerId: {ContainerId}, FileName: {FileName}, ProfileAttributes: {ProfileAttributes}";
        }
    }
}
