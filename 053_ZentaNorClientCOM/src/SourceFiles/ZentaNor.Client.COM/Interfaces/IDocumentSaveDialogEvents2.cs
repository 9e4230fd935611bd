/*
 * Repeats both callbacks of the first save events interface under the same DispIds and adds a
 * third one, ShowSaveDialogResultEvent, at DispId 3.
 */
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Interfaces;
using System;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    [ComVisible(true)]
    [Guid("029EACF4-E1DF-43D9-A348-EFD28245AB9D")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDocumentSaveDialogEvents2
    {
        [DispId(1)]
        void SaveAsResultEvent(object sender, ISaveEventArg arg);

        [DispId(2)]
        void SaveTargetSelectedEvent(object sender, ISaveTargetSelectedEventArg arg);

        /// <summary>
        /// Uses the same ISaveEventArg as SaveAsResultEvent.
        /// </summary>
        [DispId(3)]
        void ShowSaveDialogResultEvent(object sender, ISaveEventArg arg);
    }
}
