/*
 * Declares the late-bound callback interface for two save dialog callbacks, one carrying the save
 * outcome and one carrying the chosen save target.
 */
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Interfaces;
using System;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    [ComVisible(true)]
    [Guid("5686E097-13A2-474B-BEF5-FFB096D3E09B")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDocumentSaveDialogEvents
    {
        [DispId(1)]
        void SaveAsResultEvent(object sender, ISaveEventArg arg);

        [DispId(2)]
        void SaveTargetSelectedEvent(object sender, ISaveTargetSelectedEventArg arg);
    }
}
