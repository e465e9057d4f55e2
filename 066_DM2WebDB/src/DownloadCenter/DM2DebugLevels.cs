namespace dmWebDB
{
    /// <summary>Log levels of the download-center layer, as EvDebugDM2Wrapper levels.</summary>
    public enum DM2DebugLevels { dmInfo = 3, clcmd = 5 }
}
