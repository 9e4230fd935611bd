/*
 * Adds document opening to the COM-exposed echo data service. It checks the requested action and
 * turns the version text into an optional number before handing both to the echoing client facade.
 */
using System.Reactive.Subjects;
using System.Runtime.InteropServices;
using ZentaNor.Client.Common;
using ZentaNor.Client.Common.Contracts.Interfaces;
using System;
using System.ComponentModel;
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;

namespace ZentaNor.Client.COM
{
    [Guid("ACF8D70D-9B92-46F5-A565-B352A0B88196")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [ProgId("renviDex.RenviDexService")]
    public class RenviDexService : EchoingDataService, IRenviDexService
    {
        private readonly IEchoingClientFacade echoingClientFacade;

        public RenviDexService(
            IEchoingClientFacade echoingClientFacade,
            IZentaNorAdapter ndAdapter,
            IEchoingDataAdapter echoingDataAdapter,
            IUserAdapter userAdapter)
            : base(ndAdapter, echoingDataAdapter, userAdapter)
        {
            this.echoingClientFacade = echoingClientFacade;
        }

        public void Open(string envelopeId, OpenAction action, string version = null)
        {
            // COM callers can pass any integer as the enum, so values outside OpenAction are
            // rejected before they reach the facade.
            if (!Enum.IsDefined(typeof(OpenAction), action))
            {
                throw new InvalidEnumArgumentException(nameof(action), (int)action, typeof(OpenAction));
            }

            // Version "3" opens version 3; null, empty or non-numeric text such as "v3" passes
            // null instead.
            if (int.TryParse(version, out var number))
            {
                echoingClientFacade.OpenDocument(envelopeId, action, number);
            }
            else
            {
                echoingClientFacade.OpenDocument(envelopeId, action, null);
            }
        }
    }
}
