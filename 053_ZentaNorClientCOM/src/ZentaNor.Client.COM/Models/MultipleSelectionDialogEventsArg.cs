/*
 * Event argument carrying the outcome of a multiple-selection dialog. It holds the
 * ExtensibilityResult as an int and the collection of chosen locations.
 */
using System;
using System.Runtime.InteropServices;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.COM.Models
{
    [Guid("E0EA2888-D407-45DD-B4E5-3CBFFCC146FE")]
    [ProgId("ZentaNor.MultipleSelectionDialogEventsArg")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IMultipleSelectionDialogEventsArg))]
    [ComVisible(true)]
    [Serializable]
    public class MultipleSelectionDialogEventsArg : IMultipleSelectionDialogEventsArg
    {
        public MultipleSelectionDialogEventsArg(
            ExtensibilityResult result,
            ILocationInfoCollection locationsInfo)
        {
            Result = (int)result;
            LocationsInfoCollection = locationsInfo;
        }

        public int Result
        {
            get; private set;
        }

        public ILocationInfoCollection LocationsInfoCollection
        {
            // A get-only auto property, so only the constructor can assign it; the collection is
            // held by reference.
            get;
        }
    }
}
