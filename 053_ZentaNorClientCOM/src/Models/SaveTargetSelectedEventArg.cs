using System;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Models
{
    [Serializable]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("B6DDE63D-B554-4183-B8F8-8D5E1523DD35")]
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

        public override string ToString()
        {
            return $"SourceFileName: {SourceFileName}, DestinationFileName: {DestinationFileName}";
        }
    }
}
