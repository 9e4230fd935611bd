// Mono's loader can crash when several test collections load assemblies at once: the tests run one collection at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
