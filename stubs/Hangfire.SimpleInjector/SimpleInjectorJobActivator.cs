// Stand-in for Hangfire.SimpleInjector: each job runs in its own async scope of the container, so scoped services live
// as long as the job.
using System;
using SimpleInjector;
using SimpleInjector.Lifestyles;

namespace Hangfire.SimpleInjector
{
    public class SimpleInjectorJobActivator : JobActivator
    {
        private readonly Container container;

        public SimpleInjectorJobActivator(Container container)
        {
            this.container = container ?? throw new ArgumentNullException(nameof(container));
        }

        public override object ActivateJob(Type jobType) => container.GetInstance(jobType);

        public override JobActivatorScope BeginScope(JobActivatorContext context) => new SimpleInjectorScope(container, AsyncScopedLifestyle.BeginScope(container));

        private sealed class SimpleInjectorScope : JobActivatorScope
        {
            private readonly Container container;
            private readonly Scope scope;

            public SimpleInjectorScope(Container container, Scope scope)
            {
                this.container = container;
                this.scope = scope;
            }

            public override object Resolve(Type type) => container.GetInstance(type);

            public override void DisposeScope() => scope?.Dispose();
        }
    }
}
