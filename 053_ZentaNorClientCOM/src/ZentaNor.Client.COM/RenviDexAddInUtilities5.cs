/*
 * Adds one event, NdBeforeBrowseEvent, to the level-4 add-in utilities and forwards its
 * subscriptions to the same impl object that the base constructor received.
 */
using System.Runtime.InteropServices;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.COM.Infrastructure
{
    [ComVisible(true)]
    [ComSourceInterfaces(typeof(IAddInEvents4))]
    [ClassInterface(ClassInterfaceType.None)]
    public class RenviDexAddInUtilities5 : RenviDexAddInUtilities4
    {
        /// <summary>
        /// This is the same instance passed to base, kept here under its level-5 interface type so
        /// the new event can be reached.
        /// </summary>
        private readonly IRenviDexAddInUtilitiesImpl5 impl;

        public RenviDexAddInUtilities5(IRenviDexAddInUtilitiesImpl5 impl) 
            : base(impl)
        {
            this.impl = impl;
        }

        public event NdBeforeBrowseEventHandler NdBeforeBrowseEvent
        {
            add
            {
                impl.NdBeforeBrowseEvent += value;
            }
            remove
            {
                impl.NdBeforeBrowseEvent -= value;
            }
        }
    }
}
