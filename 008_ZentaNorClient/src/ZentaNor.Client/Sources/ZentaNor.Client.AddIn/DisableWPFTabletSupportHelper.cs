using ZentaNor.Client.Common.Contracts.Interfaces;
using System;
using System.Reflection;
using System.Windows.Input;

namespace ZentaNor.Client.AddIn
{
    public static class DisableWPFTabletSupportHelper
    {
        /// <summary>
        /// Relies on WPF's non-public StylusLogic members through reflection. If they cannot be
        /// found or called, the exception is logged and swallowed, and tablet support stays on.
        /// </summary>
        public static void DisableWPFTabletSupport(IExceptionLogger exceptionLogger)
        {
            try
            {
                // Get a collection of the tablet devices for this window.  
                var devices = Tablet.TabletDevices;

                if (devices.Count > 0)
                {
                    // Get the StylusLogic of the current InputManager.
                    var stylusLogic = typeof(InputManager).InvokeMember("StylusLogic", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetProperty, null, InputManager.Current, null);

                    if (stylusLogic != null)
                    {
                        // Get the type of the stylusLogic returned from the call to StylusLogic.
                        var stylusLogicType = stylusLogic.GetType();

                        // Loop until there are no more devices to remove.
                        while (devices.Count > 0)
                        {
                            // Remove the first tablet device in the devices collection.
                            stylusLogicType.InvokeMember( "OnTabletRemoved", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, stylusLogic, new object[] { (uint)0 });
                        }
                    }
                }
            }
            catch (Exception e)
            {
                exceptionLogger.Log(e, true);
            }
        }
    }
}
