/*
 * Extends RenviDexAddInUtilitiesImpl with a document-information lookup from the echoing service.
 * It keeps its own reference to the echoing adapter that is also handed to the base constructor.
 */
using System;

using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Client.COM.Models;
using ZentaNor.Client.Common.Helpers;

namespace ZentaNor.Client.Common.Infrastructure
{
    public class RenviDexAddInUtilitiesImpl4 : RenviDexAddInUtilitiesImpl, IRenviDexAddInUtilitiesImpl4
    {
        private readonly IEchoingServiceAdapter echoingServiceAdapter;
        
        public RenviDexAddInUtilitiesImpl4(Contracts.netfx.System.Reactive.IEventStream eventStream, IExceptionLogger exceptionLogger, IEchoingServiceAdapter echoingServiceAdapter, IFileInfoHelper fileInfoHelper)
            : base(eventStream, exceptionLogger, echoingServiceAdapter, fileInfoHelper)
        {
            this.echoingServiceAdapter = echoingServiceAdapter;
        }

        public NdDocumentInfo GetDocumentInfo(String filePath)
        {
            // Asks for fresh echo info for the path and converts it with FromEchoInfo. When the
            // service returns null, null is returned instead of calling the conversion.
            var echoInfo = this.echoingServiceAdapter.GetFreshDocumentEchoInfo(filePath);
            if (echoInfo == null)
            {
                return null;
            }

            return echoInfo.FromEchoInfo();
        }
    }
}
