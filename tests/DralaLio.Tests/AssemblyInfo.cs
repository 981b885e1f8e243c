using Xunit;

// The stand-ins keep one world (the scene, time, input): tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
