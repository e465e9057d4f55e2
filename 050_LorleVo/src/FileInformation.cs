using System;

namespace LorleVo
{
    /// <summary>
    /// Implements FileInformation.
    /// Class which holds file information for Standard File services:
    /// (1) Provides file metadata, 
    /// m_sFileName - Name of the file
    /// </summary>
    internal class FileInformation : IFileInformation
    {
        // file name.
        public String m_sFileName;
        // Item id
        public String m_sItemId;
        // item version
        public String m_sItemVersion;
        // item relative url
        public String m_sItemRelUrl;
        // item time created
        public String m_sItemTimeCreated;
        // item time modified.
        public String m_sItemTimeModified;
        // Item size
        public long m_lItemSize;
        // Item author
        public String m_sItemAuthor;
        // Item Editor
        public String m_sItemEditor;
        //
        public FileInformation()
        {
            // Metadata comes from a "|" string with eight fields: id, version, path, created,
            // modified, size, author, editor.
            m_sFileName = String.Empty;
            m_sItemId = String.Empty;
            m_sItemVersion = String.Empty;
            m_sItemRelUrl = String.Empty;
            m_sItemTimeCreated = String.Empty;
            m_sItemTimeModified = String.Empty;
            m_lItemSize = 0;
            m_sItemAuthor = String.Empty;
            m_sItemEditor = String.Empty;
        }
        /// <summary>
        /// Construct a file information object using the  filename and metadata.
        /// </summary>
        public FileInformation(String fileName, String sItemMetaInfo)
        {
            // IsValid checks only the file name. If the metadata has fewer than eight fields, the
            // other fields keep their defaults: null strings and a size of 0.
            m_sFileName = fileName;
            // parse the item information
            ParseItemMetaInfo(sItemMetaInfo);
        }
        /// <summary>
        /// Constructs a file information object using the parameters. 
        /// </summary>
        public FileInformation(
            String sFileName,
            String sItemId,
            String sItemVersion,
            String sItemRelUrl,
            String sItemCreated,
            String sItemModified,
            long lItemSize,
            String sItemAuthor,
            String sItemEditor)
        {
            m_sFileName = sFileName;
            m_sItemId = sItemId;
            m_sItemVersion = sItemVersion;
            m_sItemRelUrl = sItemRelUrl;
            m_sItemTimeCreated = sItemCreated;
            m_sItemTimeModified = sItemModified;
            m_lItemSize = lItemSize;
            m_sItemAuthor = sItemAuthor;
            m_sItemEditor = sItemEditor;
        }
        /// <summary>
        /// Parses the item information. 
        /// Tokenizes the | delimeted string and populates the member variables.
        /// </summary>
        void ParseItemMetaInfo(String sItemMetaInfo)
        {
            // split into array
            string[] sArStoreItemInfo = sItemMetaInfo.Split(new char[] { '|' });
            // make sure we got all fields
            if (sArStoreItemInfo.Length < 8)
            {
                return;
            }
            m_sItemId = sArStoreItemInfo[0];
            m_sItemVersion = sArStoreItemInfo[1];
            m_sItemRelUrl = sArStoreItemInfo[2];
            m_sItemTimeCreated = sArStoreItemInfo[3];
            m_sItemTimeModified = sArStoreItemInfo[4];
            // Throws a FormatException when the size is not numeric, and that escapes the
            // constructor.
            m_lItemSize = Convert.ToInt64(sArStoreItemInfo[5]);
            m_sItemAuthor = sArStoreItemInfo[6];
            m_sItemEditor = sArStoreItemInfo[7];
        }
        /// <summary>
        /// Check for validity of the file information.
        /// </summary>
        /// <returns>True if file name is not empty. Else returns false.</returns>
        public bool IsValid()
        {
            // all we need is the value of name.
            if (String.IsNullOrEmpty(m_sFileName))
            {
                return false; ;
            }
            return true;
        }
    }
}
