// The library keeps process-wide state (notifications, singletons, stand-in devices): one test at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
