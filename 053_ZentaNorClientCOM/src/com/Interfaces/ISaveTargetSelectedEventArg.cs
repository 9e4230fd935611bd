/*
 * Event payload with two read-only file names, SourceFileName and DestinationFileName, exposed to
 * late-bound clients under dispatch IDs 1 and 2.
 */
using ZentaNor.Client.COM.Helpers;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    [ComVisible(true)]
    [Guid("8A602DDF-1D69-4A4D-A5D7-BAA8657AFAD0")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ISaveTargetSelectedEventArg
    {
        [DispId(1)]
        string SourceFileName { get; }

        [DispId(2)]
        string DestinationFileName { get; }
    }
}
