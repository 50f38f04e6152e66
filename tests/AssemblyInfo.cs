using System.Runtime.CompilerServices;
using Xunit;

// The library keeps session state in statics (the active document): tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
