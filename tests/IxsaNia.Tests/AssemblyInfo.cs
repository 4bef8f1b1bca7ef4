// MonoGame allows one Game at a time and Guide.SimulateTrialMode is static, so no tests run in
// parallel.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
