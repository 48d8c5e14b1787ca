// The engine stand-in is static (one scene, one loop): tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
