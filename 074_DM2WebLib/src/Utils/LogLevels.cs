namespace DM2WebLib.Utils
{
    // The log levels the console's modules name; each number is an EvDebugDM2Wrapper level (a
    // message is written when the logger's level is at least this).

    public enum EvDebugLvl { L1 = 1, L2 = 2, L3 = 3, L5 = 5 }

    public enum CoreDebugSettings { LVL_1 = 1, LVL_4 = 4, LVL_5 = 5 }

    public enum TraceLevel { Error = 1, Info = 3, Debug = 5, Trace = 10 }

    public static class DM2LogLevel
    {
        public const int Debug = 3;
        public const int Degugging = 5;
    }

    public static class EvDebug
    {
        public static class CVDebug
        {
            public const int LVL1 = 1, LVL2 = 2, LVL4 = 4, LVL20 = 20;
        }
    }
}
