using Xunit;

// The engine stand-in is one static player loop, as Unity's is: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
