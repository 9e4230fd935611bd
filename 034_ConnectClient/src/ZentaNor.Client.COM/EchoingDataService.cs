/*
 * Exposes stored document information to COM clients under a ProgId, with regasm hooks that
 * register the class as a local server. GetDocumentInfo reads the echo record for the current user
 * and file path. When the creator is missing, it fetches the creator from the server adapter,
 * saves it back, and converts the record for the caller. The three adapters come from the
 * constructor and are kept as properties hidden from COM.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Client.COM.Models;

namespace ZentaNor.Client.COM
{
    [Guid("27C2A84B-9503-4FE9-B54B-4DDD68939721")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [ProgId("renviDex.EchoingDataService")]
    public class EchoingDataService : IEchoingDataService
    {
        public EchoingDataService(
            IZentaNorAdapter ndAdapter,
            IEchoingDataAdapter echoingDataAdapter,
            IUserAdapter userAdapter)
        {
            NdAdapter = ndAdapter;
            EchoingDataAdapter = echoingDataAdapter;
            UserAdapter = userAdapter;
        }

        [ComVisible(false)]
        public IZentaNorAdapter NdAdapter { get; set; }

        [ComVisible(false)]
        public IEchoingDataAdapter EchoingDataAdapter { get; set; }

        [ComVisible(false)]
        public IUserAdapter UserAdapter { get; set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [ComRegisterFunction]
        public static void Register(Type t)
        {
            try
            {
                RegAsmHelper.RegasmRegisterLocalServer(t);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                throw;
            }

        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [ComUnregisterFunction]
        public static void Unregister(Type t)
        {
            try
            {
                RegAsmHelper.RegasmUnregisterLocalServer(t);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                throw;
            }
        }

        [Obsolete]
        public NdDocumentInfo GetDocumentInfo(string fullFileNamePath)
        {
            // Waits on the current user id task before reading, so the COM caller gets a
            // synchronous answer.
            var echoInfo = EchoingDataAdapter.Read(UserAdapter.GetCurrentUserId().Result, fullFileNamePath);

            if (echoInfo.NullCheck(info => string.IsNullOrEmpty(info.CreatedBy)))
            {
                var operationResult = NdAdapter.GetDocumentInfo(echoInfo.Id, echoInfo.Version, false, null, false, true, OptionalAttributesHolder.AllInfo, true, false);
                if (operationResult.IsSuccessful)
                {
                    // The creator is written to storage as well as to the in-memory record, so a
                    // later read finds it there; if the server call fails, the record is returned
                    // without it.
                    EchoingDataAdapter.UpdateCreatedBy(echoInfo.Id, echoInfo.Version, operationResult.Result.CreatedBy);
                    echoInfo.CreatedBy = operationResult.Result.CreatedBy;
                }
            }

            return echoInfo.FromEchoInfo();
        }
    }

    internal delegate void MyReturnValueDelegate<in T1, in T2, in T3, in T4, T5>(T1 arg1, T2 arg2,
        T3 arg3, T4 arg4, ref T5 arg5);
}
