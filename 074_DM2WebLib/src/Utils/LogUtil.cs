namespace DM2WebLib.Utils
{
    /// <summary>
    /// The shared logger of the web console: every call hands back the one EvDebugDM2Wrapper
    /// for the log file set by Initialize ("DM2Web" until then).
    /// </summary>
    public class LogUtil
    {
        private static string m_logFileName = "DM2Web";

        public static EvDebugDM2Wrapper getLogger()
        {
            return EvDebugDM2Wrapper.getLogger(m_logFileName);
        }

        /// <summary>A program of its own names its log file, focus, access mode and job.</summary>
        public static void Initialize(string applicationName, string focus, bool isShared, ulong jobId)
        {
            m_logFileName = applicationName;
            EvDebugDM2Wrapper logger = getLogger();
            logger.setFocus(focus);
            logger.setAccessMethodShared(isShared);
            logger.setJobId(jobId);
        }
    }
}
