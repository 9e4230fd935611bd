/*
 * Result object for a multiple-selection dialog. InitializeResult stores the outcome code and the
 * selected locations, then marks the result ready.
 */
using System;
using System.Runtime.InteropServices;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.COM.Models
{
    [Guid("4C4C2230-D4B1-4777-AF80-64F303D1C7B8")]
    [ProgId("ZentaNor.MultipleSelectionDialogResult")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IMultipleSelectionDialogResult))]
    [ComVisible(true)]
    [Serializable]
    public class MultipleSelectionDialogResult : BaseOperationResult, IMultipleSelectionDialogResult
    {
        public ILocationInfoCollection LocationsInfo { get; private set; }

        public void InitializeResult(
            ExtensibilityResult result,
            ILocationInfoCollection locationsInfo)
        {
            Result = (int)result;
            LocationsInfo = locationsInfo;
            // Sets the inherited ResultReady flag after both values are stored, so by the time it
            // reads true the result and locations are already in place.
            ResultReady = true;
        }
    }
}
