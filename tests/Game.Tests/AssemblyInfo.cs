// The engine stand-in keeps global state (objects, frame loop, Lua singletons): tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
