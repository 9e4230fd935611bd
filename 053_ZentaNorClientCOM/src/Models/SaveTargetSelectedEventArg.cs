/*
 * Carries the source and destination file names of a chosen save target to COM clients as an event
 * argument. Both are set once in the constructor and are read-only afterwards.
 */
using System;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Models
{
    [Serializable]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("1C48C265-05F3-41CB-A924-EE697142091B")]
    [ProgId("ZentaNor.SaveTargetSelectedEventArg")]
    [ComDefaultInterface(typeof(Interfaces.ISaveTargetSelectedEventArg))]
    public class SaveTargetSelectedEventArg : Interfaces.ISaveTargetSelectedEventArg
    {
        public SaveTargetSelectedEventArg(string sourceFileName, string destinationFileName)
        {
            SourceFileName = sourceFileName;
            DestinationFileName = destinationFileName;
        }

        public string SourceFileName { get; private set; }
        public string DestinationFileName { get; private set; }
    }
}
