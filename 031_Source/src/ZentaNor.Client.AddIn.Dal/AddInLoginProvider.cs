using System;
using ZentaNor.Client.AddIn.Dal.EchoingService;
using ZentaNor.Client.Common.Contracts.Interfaces;

namespace ZentaNor.Client.AddIn.Dal
{
    /// <summary>
    /// The add-in's login: the client host shows its login window (over the add-in's window) and answers whether the user is signed in.
    /// </summary>
    public class AddInLoginProvider : EchoingServiceAdapterBase, ILoginProvider
    {
        public AddInLoginProvider(IEnvironmentHelper environmentHelper) : base(environmentHelper)
        {
        }

        public bool ShowLogin(IntPtr? parentWindowHandle = null, bool showConfirmation = false, bool bypassOfflineMode = false) =>
            CallServiceWithResult(service => service.ShowLogin(parentWindowHandle, showConfirmation, bypassOfflineMode));
    }
}
