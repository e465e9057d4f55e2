namespace DM2WebLib.Utils
{
    public static class QueryConstants
    {
        /// <summary>
        /// Passed as the message namespace when a parsed block of container view XML is decoded.
        /// </summary>
        public const string END_OF_PARSING_BLOCK = "DM2ContentIndexingMsg";
    }
}
