// Stand-in for Unity 4's HandlerPipeline (Microsoft.Practices.Unity.InterceptionExtension): runs a call through its handlers
// in turn, then through the target. Each step's getNext leads to the step after it, so a handler may call on more than once (a retry).
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Practices.Unity.InterceptionExtension
{
    public class HandlerPipeline
    {
        private readonly List<ICallHandler> handlers;

        public HandlerPipeline(IEnumerable<ICallHandler> handlers)
        {
            this.handlers = handlers.ToList();
        }

        public IMethodReturn Invoke(IMethodInvocation input, InvokeHandlerDelegate target) =>
            Step(0, target)(input, null);

        private InvokeHandlerDelegate Step(int index, InvokeHandlerDelegate target)
        {
            if (index == handlers.Count)
            {
                return target;
            }

            return (input, _) => handlers[index].Invoke(input, () => Step(index + 1, target));
        }
    }

    /// <summary>Runs a call through the behaviours of a proxy in turn, then through the target.</summary>
    internal class InterceptionBehaviorPipeline
    {
        private readonly List<IInterceptionBehavior> behaviors;

        public InterceptionBehaviorPipeline(IEnumerable<IInterceptionBehavior> behaviors)
        {
            this.behaviors = behaviors.Where(behavior => behavior.WillExecute).ToList();
        }

        public IMethodReturn Invoke(IMethodInvocation input, InvokeInterceptionBehaviorDelegate target) =>
            Step(0, target)(input, null);

        private InvokeInterceptionBehaviorDelegate Step(int index, InvokeInterceptionBehaviorDelegate target)
        {
            if (index == behaviors.Count)
            {
                return target;
            }

            return (input, _) => behaviors[index].Invoke(input, () => Step(index + 1, target));
        }
    }

    /// <summary>Unity 4's keeper of the handler pipelines per method; 044's NotificationAreaInterceptionBehavior takes one
    /// from the container and builds its own pipeline.</summary>
    public class PipelineManager
    {
    }
}
