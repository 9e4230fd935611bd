using System.Collections.Concurrent;
using ZentaNor.Contexts.Interfaces;

namespace ZentaNor.Contexts
{
    /// <summary>
    /// An abstract context class that is IDisposable and can hold properties for specific pieces of information.
    /// </summary>
    public abstract class Context : IContext
    {
        private readonly IContextManager contextManager;
        private readonly IContext previousContext;

        protected Context(IContextManager contextManager)
        {
            this.contextManager = contextManager;
            // Capture must come before SetContext below; otherwise this context would be its own
            // previous one and Dispose could not restore the outer one.
            previousContext = contextManager.CaptureContext();
            // Copies the outer context's properties, so values set here never reach the outer
            // context.
            ContextualProperties = previousContext?.GetProperties() ?? new ConcurrentDictionary<string, object>();
            contextManager.SetContext(this);
        }
        protected ConcurrentDictionary<string, object> ContextualProperties { get; private set; }

        public void Dispose()
        {
            // Restores the context that was current at construction, so nested contexts should be
            // disposed innermost first.
            contextManager.SetContext(previousContext);
        }

        /// <summary>
        /// Adds or replaces the provided value with the provided type with the given name.
        /// </summary>
        public void SetProperty<T>(string name, T value)
        {
            ContextualProperties.AddOrUpdate(name, value, (key, val) => value);
        }

        /// <summary>
        /// Get the value stored under the given name if it is assignable to <typeparamref name="T"/>.
        /// </summary>
        /// <typeparam name="T">Type to try to cast to</typeparam>
        /// <param name="name">Name to check for the value</param>
        /// <returns>Value stored under the name, or default.</returns>
        public T GetProperty<T>(string name)
        {
            ContextualProperties.TryGetValue(name, out var val);
            // A missing name, a stored null or a value of another type all yield default.
            if (val is T valT)
            {
                return valT;
            }

            return default;
        }

        /// <summary>
        /// Returns a copy of the internal properties.
        /// </summary>
        /// <returns>A copy of the internal properties.</returns>
        public ConcurrentDictionary<string, object> GetProperties() => new ConcurrentDictionary<string, object>(ContextualProperties);
    }
}
