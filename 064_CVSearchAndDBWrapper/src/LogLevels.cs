namespace CVSearchAndDBWrapper
{
    // The levels this wrapper logs at; each number is an EvDebugDM2Wrapper level (a message is
    // written when the logger's level is at least this).

    public enum DebugLevel : byte { LogAlways = 0, Verbose1 = 1, Verbose4 = 4, Verbose5 = 5, Verbose = 10 }

    public enum LogLevel { SEVERE = 1, WARNING = 2 }
}
