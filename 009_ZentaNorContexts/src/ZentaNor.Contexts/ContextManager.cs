/*
 * Holds the current context per asynchronous flow, so each new Context can capture its predecessor
 * and restore it when disposed.
 */
using System.Threading;
using ZentaNor.Contexts.Interfaces;

namespace ZentaNor.Contexts
{
    /// <inheritdoc />
    public class ContextManager<TContext> : IContextManager<TContext> where TContext : IContext
    {
        /// <summary>
        /// Static, so all managers of one TContext share this slot; values set inside awaited calls
        /// do not flow back to the caller.
        /// </summary>
        private static readonly AsyncLocal<TContext> context = new AsyncLocal<TContext>();

        /// <inheritdoc />
        public TContext CaptureContext()
        {
            return context.Value;
        }

        /// <inheritdoc />
        public void SetContext(IContext newContext)
        {
            // Throws InvalidCastException if newContext is not a TContext.
            context.Value = (TContext)newContext;
        }

        /// <inheritdoc />
        public void SetContext(TContext newContext)
        {
            context.Value = newContext;
        }

        #region Explicit Implementations

        IContext IContextManager.CaptureContext()
        {
            return CaptureContext();
        }

        #endregion
    }
}
