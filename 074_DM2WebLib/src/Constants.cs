/*
 * Defines shared string constants for setting keys, a legal hold search value, user agent platform
 * tokens and preview status messages.
 */
namespace DM2WebLib
{
    public struct Constants
    {
        public const string SESSION_TIME_OUT = "SESSION_TIME_OUT";

        public const string RETRIEVE_API_TIMEOUT_MS = "RETRIEVE_API_TIMEOUT_MS";

        public const string RETRIEVE_POLL_INTERVAL_MS = "RETRIEVE_POLL_INTERVAL_MS";

        public const string LEGAL_HOLD_SEARCH_PARAM = "LEGAL_HOLD";

        public const string WINDOWS_USER_AGENT_PLATFORM = "Win";

        public const string MACINTOSH_USER_AGENT_PLATFORM = "Mac";
        
        /// <summary>
        /// Declared static readonly rather than const, so other assemblies read this text at run
        /// time instead of copying it in at compile time.
        /// </summary>
        public static readonly string PREVIEW_NOT_AVAILABLE = "Preview not available";
        
        public static readonly string PREVIEW_NOT_AUTHORIZED = "Preview not authorized";
       
    }
}
