using Xunit;

// MessageBus has one static target, and tests register their own controllers on it: they run one
// at a time so none sees another's controller.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
