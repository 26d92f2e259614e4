using Xunit;

// The game's event bus, singletons and the stand-in engine are process-wide: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
