/*
 * Polled result of validating containers for saving: ResultReady gates Result and an
 * ILocationInfoCollection of locations. InitializeResult stores both and is excluded from the COM
 * interface.
 */
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Models;
using System;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    [ComVisible(true)]
    [Guid("F55AE063-3EDD-4746-BB06-74556F0B8E07")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IValidateContainersForSavingResult
    {
        [DispId(1)]
        bool ResultReady { get; }
        [DispId(2)]
        int Result { get; }        
        [DispId(3)]
        ILocationInfoCollection Locations { get; }
        [ComVisible(false)]
        void InitializeResult(ExtensibilityResult result, ILocationInfoCollection locations);
    }
}
