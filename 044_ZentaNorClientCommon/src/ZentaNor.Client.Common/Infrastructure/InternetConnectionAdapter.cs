/*
 * Checks internet connectivity through a COM object created once per instance and uses the result
 * to choose a user-facing message. Dispose releases that COM object.
 */
using DecoratorAddin.Attributes;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Properties;
using NETWORKLIST;
using System;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.Common.Infrastructure
{
    public class InternetConnectionAdapter : IInternetConnectionAdapter, IDisposable
    {
        private INetworkListManager networkManager;

        public InternetConnectionAdapter()
        {
            // The COM class for this CLSID is activated in the constructor, so construction fails
            // if it cannot be created or cast.
            this.networkManager = (NetworkListManager)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("DCB00C01-570F-4A9B-8D69-199FDBA5723B")));
        }

        public bool IsInternetConnected()
        {
            return this.networkManager.IsConnectedToInternet;
        }

        public string GetConnectionIssueMessage()
        {
            // Connectivity is read fresh on each call: when disconnected, the no-internet text is
            // returned, otherwise the HTTP-error text.
            if (!IsInternetConnected())
            {
                return Resources.NoInternetMessage;
            }
            return Resources.ErrorMessageFor302And500HttpStatuses;
        }

        public void Dispose()
        {
            Release();
            GC.SuppressFinalize(this);
        }

        [Ignore]
        private void Release()
        {
            if (this.networkManager != null)
            {
                Marshal.ReleaseComObject(this.networkManager);
            }
        }
    }
}
