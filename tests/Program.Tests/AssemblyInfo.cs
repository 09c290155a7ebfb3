// Data keeps the game in statics: the tests run one at a time
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
