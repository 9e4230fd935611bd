/*
 * Turns upload-failure reports into messages on the event stream injected at construction: a
 * single UploadErrorModel is wrapped in an EmailErrorMessage and pushed. A list of per-location
 * document errors passed to ShowUploadErrors pushes nothing.
 */
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using System.Collections.Generic;

namespace ZentaNor.Client.BusinessLogic
{
    public class NotifyUploadFailedAdapter : INotifyUploadFailedAdapter
    {
        private readonly IEventStream eventStream;

        public NotifyUploadFailedAdapter(IEventStream eventStream)
        {
            this.eventStream = eventStream;
        }

        public void ShowUploadError(UploadErrorModel uploadErrorModel)
        {
            eventStream.Push(new EmailErrorMessage(uploadErrorModel));
        }

        public void ShowUploadErrors(List<KeyValuePair<LocationModel, IList<DocumentError>>> uploadErrors)
        {
        }
    }
}
