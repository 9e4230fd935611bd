/*
 * Handler taking the sender and an UnsavedChangesResultEventArgs model; ComVisible(false) hides it
 * from COM.
 */
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Models;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    [ComVisible(false)]
    public delegate void NdUnsavedChangesResultEventHandler(object sender, UnsavedChangesResultEventArgs dialogResult);
}
