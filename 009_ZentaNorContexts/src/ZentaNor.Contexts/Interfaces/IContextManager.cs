/*
 * Reads and replaces the current context; the generic interface adds typed overloads of both,
 * hiding the untyped CaptureContext.
 */
namespace ZentaNor.Contexts.Interfaces
{
    public interface IContextManager<TContext> : IContextManager where TContext : IContext
    {
        new TContext CaptureContext();
        void SetContext(TContext newContext);
    }

    public interface IContextManager
    {
        IContext CaptureContext();
        void SetContext(IContext newContext);
    }
}
