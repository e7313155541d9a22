using Xunit;

// Several areas set the program's static texts (Constants.LocalizedConstantsService, SendEmailHelper) for their
// tests: run the test classes one after another so none sees another's.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
