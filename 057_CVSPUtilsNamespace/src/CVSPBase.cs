namespace CVSPUtilsNamespace
{
    public class CVSPBase
    {
        /// <summary>
        /// Document-server generations by their major version number, as the agent passes it in
        /// "SharePointVersion" (12 for 2007, 14 for 2010).
        /// </summary>
        public enum SPVersion
        {
            SP2007 = 12,
            SP2010 = 14,
        }
    }
}
