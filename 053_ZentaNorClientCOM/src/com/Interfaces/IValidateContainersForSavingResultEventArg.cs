/*
 * Event payload for the same validation, exposing the integer Result and the Locations collection.
 * It is delivered through ValidateContainersForSavingEventHandler.
 */
using ZentaNor.Client.COM.Helpers;
using System;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    [ComVisible(true)]
    [Guid("FF1DEF77-73DF-4BBB-8B56-315B125F86A1")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IValidateContainersForSavingResultEventArg
    {
        [DispId(1)]
        int Result { get; }
        [DispId(2)]
        ILocationInfoCollection Locations { get; }
    }
}
