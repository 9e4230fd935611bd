/*
 * Handler receiving an ISelectEventArg with the selected documents.
 */
using ZentaNor.Client.COM.Helpers;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    [ComVisible(false)]
    public delegate void SelectResultEventHandler(object sender, ISelectEventArg arg);
}
