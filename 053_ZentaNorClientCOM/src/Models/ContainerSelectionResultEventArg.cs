/*
 * Event payload for a container selection. It carries the same five values as
 * ContainerSelectionResult, but they are fixed by the constructor, so there is no ready state to
 * check and no later change.
 */
using System;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Models
{
    [Serializable]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("01DCAA0A-44E1-4DA2-8F25-1B24F9C288B8")]
    [ProgId("ZentaNor.ContainerSelectionResultEventArg")]
    [ComDefaultInterface(typeof(Interfaces.IContainerSelectionResultEventArg))]
    public class ContainerSelectionResultEventArg : Interfaces.IContainerSelectionResultEventArg
    {
        /// <summary>
        /// Arguments are stored as given, with no null or empty checks, so a null path, id or
        /// attribute collection passes straight through to the event's readers.
        /// </summary>
        public ContainerSelectionResultEventArg(ExtensibilityResult result, string containerPath, string cabinetId,
            string containerId, Interfaces.IProfileAttributesCollection profileAttributes)
        {
            Result = (int) result;
            ContainerPath = containerPath;
            CabinetId = cabinetId;
            ContainerId = containerId;
            ProfileAttributes = profileAttributes;
        }

        public int Result { get; private set; }
        public string ContainerPath { get; private set; }
        public string CabinetId { get; private set; }
        public string ContainerId { get; private set; }

        public Interfaces.IProfileAttributesCollection ProfileAttributes { get; private set; }

        public override string ToString()
        {
            // Matches ContainerSelectionResult's text without the ResultReady prefix, e.g.
            // 'Result: <member>, ContainerPath: ..., CabinetId : ..., ContainerId: ...,
            // ProfileAttributes: ...'.
            return
                $"Result: {(ExtensibilityResult) Result}, ContainerPath: {ContainerPath}, CabinetId : {CabinetId}, ContainerId: {ContainerId}, ProfileAttributes: {ProfileAttributes}";
        }
    }
}
