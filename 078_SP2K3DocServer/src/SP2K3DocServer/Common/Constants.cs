using System;

namespace SP2K3DocServer.Common
{
    /// <summary>Values the 2007/2010 classes share with the 2003 engine's literals.</summary>
    public class Constants
    {
        // the list kinds createList takes (METADATA_TYPE)
        public const int ePerfDocLib = (int)METADATA_TYPE.DOCUMENT_LIBRARY;
        public const int ePerfPicLib = (int)METADATA_TYPE.PICTURE_LIBRARY;
        public const int ePerfInfoPath = (int)METADATA_TYPE.XMLFORM_LIBRARY;
        public const int ePerfOtherList = (int)METADATA_TYPE.OTHER;
        // the alert type addAlert takes for a list's alerts (the 2003 engine passes 1000)
        public const int TYPE_FOR_LISTALERTS = 1000;
        // a backed-up workflow association that holds no association of its own
        public const string eDefaultValue = "Default";
        // the 2003 engine's name for its direct DB-restore transaction
        public const string RESTORE_TRANSACTION_NAME = "DDRestore";
    }
}

namespace SP2K3DocServer
{
    public enum DocMigrationRetCodes
    {
        DMRET_SUCCESS = 0,
        DMRET_ERROR = -1
    }

    /// <summary>Titles of the blog site's lists that a comment's or post's lookup refers to.</summary>
    public class GenericMOSSGlobalListName
    {
        public const string ePosts = "Posts";
        public const string eComments = "Comments";
        public const string eCategories = "Categories";
    }

    /// <summary>Splits a string at any of the delimiter characters, skipping empty tokens.</summary>
    public class StringTokenizer
    {
        private string[] m_tokens;
        private int m_next;

        public StringTokenizer(string str, string delimiters)
        {
            m_tokens = str.Split(delimiters.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
        }

        public bool hasMoreTokens() { return m_next < m_tokens.Length; }

        public string nextToken() { return m_tokens[m_next++]; }
    }
}
