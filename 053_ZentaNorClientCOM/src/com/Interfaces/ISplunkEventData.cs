/*
 * Key/value bag for a log event. AddEventData adds one string pair, and GetEventData returns the
 * pairs as a Dictionary.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    [ComVisible(true)]
    [Guid("89A3633A-10EE-4845-9E92-D7C4BC0CA60B")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ISplunkEventData
    {
        [DispId(0)]
        void AddEventData(string key, string value);

        [DispId(1)]
        Dictionary<string, string> GetEventData();
    }
}
