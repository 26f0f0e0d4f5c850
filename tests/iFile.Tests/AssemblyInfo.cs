using Xunit;

// The taxonomy (TaxonomyManaging._DTS) and the program's settings (CommonData) are static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
