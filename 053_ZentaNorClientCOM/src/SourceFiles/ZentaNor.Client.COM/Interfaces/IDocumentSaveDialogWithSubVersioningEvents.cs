/*
 * Declares the late-bound callback interface for the sub-versioning save dialog, keeping the three
 * names and DispIds of the second save events interface.
 */
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Interfaces;
using System;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    [ComVisible(true)]
    [Guid("E28E05B1-CA67-4F60-B006-036CA512498C")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDocumentSaveDialogWithSubVersioningEvents
    {
        /// <summary>
        /// Only the argument type differs from the plain save events:
        /// ISaveWithSubVersioningEventArg.
        /// </summary>
        [DispId(1)]
        void SaveAsResultEvent(object sender, ISaveWithSubVersioningEventArg arg);

        [DispId(2)]
        void SaveTargetSelectedEvent(object sender, ISaveTargetSelectedEventArg arg);

        [DispId(3)]
        void ShowSaveDialogResultEvent(object sender, ISaveWithSubVersioningEventArg arg);
    }
}
