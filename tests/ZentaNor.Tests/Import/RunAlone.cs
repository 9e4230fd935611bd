using Xunit;

namespace ZentaNor.Tests.Import
{
    // The tests of this collection run one at a time and with no other test beside them: they change NLog's one
    // configuration or read every line logged, and the import's threads would keep the thread pool from the others.
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class RunAlone
    {
        /// <summary>
        /// Tests name this in [Collection] to join the collection.
        /// </summary>
        public const string Name = "Run alone";
    }
}
