using Xunit;

// Several tests change the working directory, from which the game reads its configuration and
// content, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
