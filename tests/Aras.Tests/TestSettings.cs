using Xunit;

// The program's singletons (QuameVanParameters, Logger, the workspace) are shared by the tests, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
