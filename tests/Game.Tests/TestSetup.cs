using Xunit;

// The game keeps its world in static state (the engine stand-in, the tables, GameWorld): tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
