namespace DM2WebLib
{
    /// <summary>Log levels of the database layer; the numbers are EvDebugDM2Wrapper's levels.</summary>
    public static class dmDebugConstants
    {
        public enum eDebugLvls { eWarn = 1, eVerbose = 5, eSQLVerbose = 10 }
    }
}
