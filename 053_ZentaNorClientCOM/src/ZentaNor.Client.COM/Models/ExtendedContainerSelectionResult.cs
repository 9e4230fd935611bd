/*
 * Result of an extended container selection built on BaseOperationResult, holding a container
 * path, cabinet and container identifiers, a file name and profile attributes. InitializeResult is
 * hidden from COM and fills every value at once before marking the result ready, while COM clients
 * read the values through IExtendedContainerSelectionResult.
 */
using System;
using System.Runtime.InteropServices;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.COM.Models
{
    [Serializable]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IExtendedContainerSelectionResult))]
    [Guid("17ADD128-7CC4-420D-94C9-D3A839AA0CAD")]
    [ComVisible(true)]
    [ProgId("ZentaNor.ExtendedContainerSelectionResult")]
    public class ExtendedContainerSelectionResult : BaseOperationResult, IExtendedContainerSelectionResult
    {
        public string ContainerPath { get; private set; }
        public string CabinetId { get; private set; }
        public string ContainerId { get; private set; }
        public string FileName { get; private set; }
        public IProfileAttributesCollection ProfileAttributes { get; private set; }

        /// <summary>
        /// The parameter order differs from the assignment order (attributes are stored before the
        /// file name), but each value still lands in its matching property; readiness is set only
        /// after all six are stored.
        /// </summary>
        [ComVisible(false)]
        public void InitializeResult(ExtensibilityResult result, string containerPath, string cabinetId, string containerId, string fileName, IProfileAttributesCollection attributes)
        {
            Result = (int)result;
            ContainerPath = containerPath;
            CabinetId = cabinetId;
            ContainerId = containerId;
            ProfileAttributes = attributes;
            FileName = fileName;
            SetResultReadyState();
        }

        public override string ToString()
        {
            return $"ResultReady: {ResultReady}; Result: {(ExtensibilityResult)Result}, ContainerPath: {ContainerPath}, CabinetId : {CabinetId}, ContainerId: {ContainerId}, FileName: {FileName}, ProfileAttributes: {ProfileAttributes}";
        }

    }
}
