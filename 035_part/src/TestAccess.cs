// Lets the test project and the agent start reach the module's internal Module1, whose server creation runs without the native half.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("AgentHost")]
