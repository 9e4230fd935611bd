/*
 * Handler receiving an ISaveTargetSelectedEventArg with source and destination names.
 */
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    [ComVisible(false)]
    public delegate void SaveTargetSelectedEventHandler(object sender, ISaveTargetSelectedEventArg arg);
}
