/*
 * Tests that ContextManager treats the most recently constructed, not yet disposed
 * OperationContext as the ambient one. CaptureContext returns that context across awaits,
 * disposing it brings back the enclosing context, and once none is left CaptureContext returns
 * null. A context constructed inside Task.Run stays within that task, so the caller still captures
 * its own.
 */
using System.Threading.Tasks;
using Xunit;
using ZentaNor.Contexts;
using ZentaNor.Contexts.Interfaces;

namespace ZentaNor.Tests.Contexts
{
    // Job F6: an ambient context that flows with the async calls.
    public class ContextManagerTests
    {
        private class OperationContext : Context
        {
            public OperationContext(IContextManager contextManager) : base(contextManager) { }
        }

        private readonly ContextManager<OperationContext> manager = new ContextManager<OperationContext>();

        [Fact]
        public async Task ContextIsPushedAndPoppedAcrossAnAwait()
        {
            using (var outer = new OperationContext(manager))
            {
                outer.SetProperty("user", "jo");

                using (var inner = new OperationContext(manager))
                {
                    inner.SetProperty("document", 7);
                    await Task.Yield();

                    Assert.Same(inner, manager.CaptureContext());
                    // inner has no "user" of its own, so the lookup falls through to outer's
                    // value.
                    Assert.Equal("jo", inner.GetProperty<string>("user"));
                }

                await Task.Yield();
                Assert.Same(outer, manager.CaptureContext());
                // A key set only on the disposed inner context reads here as the type's default, 0
                // for int.
                Assert.Equal(0, outer.GetProperty<int>("document"));
            }

            Assert.Null(manager.CaptureContext());
        }

        [Fact]
        public async Task ContextPushedInACalledMethodDoesNotLeakToTheCaller()
        {
            using (var outer = new OperationContext(manager))
            {
                await Task.Run(() => new OperationContext(manager).SetProperty("leak", true));

                Assert.Same(outer, manager.CaptureContext());
                Assert.False(outer.GetProperty<bool>("leak"));
            }
        }
    }
}
