namespace ManagedLogging
{
    /// <summary>
    /// Shared names for the logging module.
    /// </summary>
    public class LoggerConstant
    {
        public const string MODULE = "ManagedLogger";
        /// <summary>
        /// Same text as the literal event source name in FileLogManagedLogger.MyMutex; change both
        /// together so entries stay under one source.
        /// </summary>
        public const string PRODUCT = "Galaxy";
    }

    /// <summary>
    ///		Logging levels used by the ManagedLogger class
    /// </summary>
    public class LogLevel {


		#region Constants

		
		// Constants for Logging Levels

		/// <summary>
		/// Critical error only
		/// </summary>
		public const int LOG_ERROR = 1;

		/// <summary>
		/// Critical error ,info
		/// </summary>
		public const int LOG_INFO = 2;

        /// <summary>
        /// Critical error ,info, log level 3
        /// </summary>
        public const int LOG_TRACING = 3;

        /// <summary>
        ///  Critical error, info, log level 3 and 4
        /// </summary>
        public const int LOG_DETAILS = 4;

		/// <summary>
		/// Critical error, info, log level 3 and 4, verbose and low level logging
		/// </summary>
		public const int LOG_VERBOSE = 5;

		/// <summary>
		/// Critical error, info, log level 3 and 4, verbose and low level logging, logging means internal debugger
		/// </summary>
        public const int LOG_LEVEL10 = 10;

        /// <summary>
        /// Wcf Diagnostic logging
        /// </summary>
        public const int LOG_WCF_DIAGNOSTIC = 20;

		/// <summary>
		/// disable log
		/// </summary>
        public const int LOG_DISABLE = 0;

		#endregion
    }
}
