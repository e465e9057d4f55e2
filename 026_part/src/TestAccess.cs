// Lets the test project reach the module's internal Module1 helpers, which run without the native half.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]
