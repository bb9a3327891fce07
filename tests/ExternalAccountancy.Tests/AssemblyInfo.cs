using Xunit;

// The tests share the program's static state (the logged-in user, the company, the KSeF
// connection) and the user's settings file, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
