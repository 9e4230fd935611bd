/*
 * Adds NdUnsavedChangesResultEvent to RenviDexAddInUtilities5 and switches the COM event source to
 * IAddInEvents5. One impl object is passed down through every base constructor.
 */
using System.Runtime.InteropServices;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.COM.Infrastructure
{
    [ComVisible(true)]
    [ComSourceInterfaces(typeof(IAddInEvents5))]
    [ClassInterface(ClassInterfaceType.None)]
    public class RenviDexAddInUtilities6 : RenviDexAddInUtilities5
    {
        /// <summary>
        /// Typed as the level-6 interface; the base levels hold the same object under their own
        /// interface types.
        /// </summary>
        private readonly IRenviDexAddInUtilitiesImpl6 impl;

        public RenviDexAddInUtilities6(IRenviDexAddInUtilitiesImpl6 impl) 
            : base(impl)
        {
            this.impl = impl;
        }

        public event NdUnsavedChangesResultEventHandler NdUnsavedChangesResultEvent
        {
            add
            {
                impl.NdUnsavedChangesResultEvent += value;
            }
            remove
            {
                impl.NdUnsavedChangesResultEvent -= value;
            }
        }
    }
}
