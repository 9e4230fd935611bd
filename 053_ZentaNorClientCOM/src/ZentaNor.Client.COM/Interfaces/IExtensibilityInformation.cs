/*
 * Read-only COM interface that reports two version strings: the extensibility API version at
 * dispatch id 1 and a second version string at id 2.
 */
using System;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    [ComVisible(true)]
    [Guid("9CC0A286-F920-41C4-9498-0FDA74A70779")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IExtensibilityInformation
    {
        [DispId(1)]
        string ApiVersion { get; }

        [DispId(2)]
        string RenviDexVersion { get; }
    }
}
