using Xunit;

// The app keeps static state (Application.Current, SterlingService.Current, the phone's tiles),
// so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
