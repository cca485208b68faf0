using Xunit;

// The data layer and the services keep their configuration in static members, and Mono's
// assembly loader is not safe under parallel first loads: the test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
