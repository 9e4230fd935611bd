using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;

namespace ZentaNor.Client.Extensibility
{
    /// <summary>
    /// The event stream of the extensibility API (error notifications and login requests of the COM clients), kept apart
    /// from the global event stream of the client.
    /// </summary>
    public interface IExtensibilityEventStream : IEventStream
    {
    }

    /// <summary>
    /// The extensibility API's own event stream: an event pushed to it reaches every subscriber of its type.
    /// </summary>
    public class ExtensibilityEventStream : global::System.Reactive.EventStream, IExtensibilityEventStream
    {
    }
}
