using Xunit;

// The engine stand-in's frame loop, scenes and PlayerPrefs are process-wide, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
