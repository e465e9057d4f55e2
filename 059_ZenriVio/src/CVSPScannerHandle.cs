using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using Microsoft.SharePoint;

using CVSPUtilsNamespace;

namespace ZenriVio
{
    /// <summary>
    /// Per-scan state for one scanner: the mode, the path or object being scanned, the enumerator
    /// position, completion flags, and collected results.
    /// </summary>
    public class CVSPScannerHandle
    {
        public string m_sFileVersion;
        public long   m_LastModifiedTime;
        public string m_FileTitle;
        public string m_Createdby;
    	
        #region member variables

        ///<summary> Scan Mode </summary>
        public RALNEREXScannerMode m_mode        = RALNEREXScannerMode.Invalid;

        ///<summary> Path Type </summary>
        public CVSPUtilsNamespace.CVSPPath m_scanPath = null;

        ///<summary> Result Set </summary>
        public HashSet<CVSPObject> m_resultSet = new HashSet<CVSPObject>();

        ///<summary> Folder under consideration </summary>
        public SPFolder      m_folder        = null;

        ///<summary> Enumerator </summary>
        public IEnumerator   m_enumerator    = null;

        ///<summary> Folder completion flag </summary>
        public bool          m_foldersComplete = false;

        ///<summary> File completion flag </summary>
        public bool          m_filesComplete = false;

        ///<summary> SP Object for schema mode </summary>
        public CVSPObject    m_spObject = null; 

        ///<summary> File size </summary>
		public long            m_filesize = 0;

        #endregion

        /// <summary>
        /// Path-based scan. m_spObject stays null.
        /// </summary>
        public CVSPScannerHandle( RALNEREXScannerMode mode,  CVSPUtilsNamespace.CVSPPath path )
        {
            m_mode       = mode;
            m_scanPath   = path;
        }

        /// <summary>
        /// Object-based scan, used for schema mode. m_scanPath stays null.
        /// </summary>
        public CVSPScannerHandle( RALNEREXScannerMode mode, CVSPObject spObject )
        {
            m_mode       = mode;
            m_spObject   = spObject;
        }

    };
}
