using System;
using System.Runtime.InteropServices;
using ZentaNor.IoC.Interfaces;

namespace ZentaNor.Client.COM.Server
{
    /// <summary>
    /// The COM server of the host renviDex, which runs as a local (out-of-process) server: each published COM service
    /// gets a class factory under its CLSID, and a COM client that creates the service gets the instance that the host's
    /// container builds, with the host's adapters behind it.
    /// </summary>
    public sealed class ExeCOMServer
    {
        private const uint ClsctxLocalServer = 0x4;
        private const uint RegclsMultipleUse = 0x1;

        private static readonly Lazy<ExeCOMServer> instance = new Lazy<ExeCOMServer>(() => new ExeCOMServer());

        private ExeCOMServer()
        {
        }

        public static ExeCOMServer Instance => instance.Value;

        /// <summary>
        /// Publishes <typeparamref name="TService"/> (a class that implements <typeparamref name="TInterface"/>) under the
        /// CLSID <paramref name="classId"/>.
        /// </summary>
        public void RegisterServiceFactory<TService, TInterface>(IInjectionContainer container, string classId) where TService : class
        {
            var clsid = new Guid(classId);
            Marshal.ThrowExceptionForHR(CoRegisterClassObject(ref clsid, new ServiceClassFactory(() => container.Resolve<TService>()), ClsctxLocalServer, RegclsMultipleUse, out _));
        }

        [DllImport("ole32.dll")]
        private static extern int CoRegisterClassObject(ref Guid rclsid, [MarshalAs(UnmanagedType.IUnknown)] object pUnk, uint dwClsContext, uint flags, out uint lpdwRegister);

        [ComImport]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        [Guid("00000001-0000-0000-C000-000000000046")]
        private interface IClassFactory
        {
            [PreserveSig]
            int CreateInstance(IntPtr pUnkOuter, ref Guid riid, out IntPtr ppvObject);

            [PreserveSig]
            int LockServer(bool fLock);
        }

        [ComVisible(true)]
        [ClassInterface(ClassInterfaceType.None)]
        private sealed class ServiceClassFactory : IClassFactory
        {
            private const int ClassENoAggregation = unchecked((int)0x80040110);

            private readonly Func<object> createService;

            public ServiceClassFactory(Func<object> createService)
            {
                this.createService = createService;
            }

            public int CreateInstance(IntPtr pUnkOuter, ref Guid riid, out IntPtr ppvObject)
            {
                ppvObject = IntPtr.Zero;
                if (pUnkOuter != IntPtr.Zero)
                {
                    return ClassENoAggregation;
                }

                try
                {
                    var unknown = Marshal.GetIUnknownForObject(createService());
                    try
                    {
                        return Marshal.QueryInterface(unknown, ref riid, out ppvObject);
                    }
                    finally
                    {
                        Marshal.Release(unknown);
                    }
                }
                catch (Exception ex)
                {
                    return Marshal.GetHRForException(ex);
                }
            }

            public int LockServer(bool fLock)
            {
                return 0;
            }
        }
    }
}
