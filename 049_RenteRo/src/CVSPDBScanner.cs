/*
 * Enumerates the children of a node in the local SharePoint farm tree one at a time.
 * Scan_LocalFarm builds a scan handle; on the first call, or whenever the farm root is requested,
 * it runs a SharePoint backup/restore tree dump of the farm. The dump is turned into XML by the
 * formatter and kept as the cached document in m_cvSPSDBcannerHandle, and later non-root scans
 * reuse that cached document. The handle stores the child nodes of the requested path and an
 * enumerator over them. GetNext advances that enumerator and yields each child's full and relative
 * path, so callers must call Scan first and pass its handle to GetNext. Failures are logged,
 * recorded in the two last-error fields, and reported as false with a null handle.
 */
using System.Collections.Generic;
using CVSPUtilsNamespace;
using System;
using System.Xml;
using System.Reflection;
using System.IO;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Administration.Backup;


namespace RenteRo
{
    public class CVSPDBScanner
    {     
        public CVSPDBScanner()
        {
        }

        #region Data Members
        
        /// <summary>
        /// Handed to the formatter before each fresh tree dump; set only through the write-only
        /// SqlOnRemoteServer property.
        /// </summary>
        protected bool m_bSqlOnRemoteServer = false;
        /// <summary>
        /// Cached handle holding the dumped farm tree; while it is null, Scan_LocalFarm performs a
        /// fresh dump even for non-root paths.
        /// </summary>
        private CVSPSDBcannerHandle m_cvSPSDBcannerHandle;
        /// <summary>
        /// Message ID and arguments of the last scan failure; cleared at the start of each
        /// Scan_LocalFarm call.
        /// </summary>
        public CMessageInfo m_lastDBscannererror = new CMessageInfo();
        /// <summary>
        /// Exception message of the last failure; SetLastDBError stores empty text instead of null.
        /// </summary>
        public String m_lastDBerror = "";
        #endregion
        #region Properties
        public bool SqlOnRemoteServer
        {
            set { m_bSqlOnRemoteServer = value; }
        }
        public CVSPSDBcannerHandle DBcannerHandle
        {
            set { m_cvSPSDBcannerHandle = value; }
        }
        //Cached scanned result of config xml.
        public XmlDocument xmlScanedResults
        {
            // Both accessors go through the cached handle, so one must have been set by a scan or
            // by DBcannerHandle first.
            get { return m_cvSPSDBcannerHandle.m_xmlDocument; }
            set { m_cvSPSDBcannerHandle.m_xmlDocument = value; }
        }        
        #endregion
        /*\Method:		    ClearLastDBScannerError
          \Description:   clear m_lastDBscannererror
          \Return value:	void
        */
        public void ClearLastDBScannerError()
        {
            // A fresh, empty argument list keeps arguments from an earlier failure out of the next
            // one.
            m_lastDBscannererror.MessageID = 0;
            m_lastDBscannererror.arguments = new List<string>();
        }
        /*\Method:		    SetLastDBError
        \Description:   set m_lastDBerror
        \Return value:	void
        */
        public void SetLastDBError(String error)
        {
            if (error == null) error = "";
            m_lastDBerror = error;
        }
        /*\Method:		    GetLastDBError
        \Description:   get the last DB error
        \Return value:	String
        */
        public String GetLastDBError()
        {
            return m_lastDBerror;
        }
        /*\Method:		    GetLastDBScannerError
        \Description:   get the last DB scanner error
        \Return value:	CMessageInfo
        */
        public CMessageInfo GetLastDBScannerError()
        {
            // Recreates the public field if it was set to null, so callers never receive null.
            if (m_lastDBscannererror == null)
            {
                m_lastDBscannererror = new CMessageInfo();
            }
            return m_lastDBscannererror;
        }
        /*\Method:		    Scan()
         * \Parameters:     [Out] out object objHandle - .NET handle
        \Description:   Scan method
        \Return value:	bool - success or fail
        */
        public virtual bool Scan(CVSPDBPath cvSPDBPath,out object objHandle)
        {
            bool bRet = false;
            CVSPSDBcannerHandle objScanDBHandle=null;
            CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "Path = {0}", cvSPDBPath.GetXmlPath());
            // The base Scan_LocalFarm creates a Farm-mode handle, so GetNext later dispatches it
            // to GetNext_LocalFarm.
            bRet = Scan_LocalFarm(cvSPDBPath,out objScanDBHandle);
            if (bRet == false)
            {
                objHandle = null;
                return false;
            }
            // The handle is returned as object so callers hold it opaquely and pass it back
            // unchanged to GetNext.
            objHandle = objScanDBHandle;
            return bRet;
        }       
        /*\Method:		    GetNext()
         * \Parameters:     [In] object objHandle - .NET handle
         *                  [Out] out CVSPDBPath cvSPDBPath - db full path 
         *                  [Out] out string sRelativePath - db path relative to current path
        \Description:   GetNext method
        \Return value:	bool - success or fail
        */
        public virtual bool GetNext(object objHandle,out CVSPDBPath cvSPDBPath,out string sRelativePath)
        {
            // Both invalid-handle branches still assign empty outputs, as out parameters require,
            // and log why the handle was rejected.
            if (objHandle == null)
            {
                cvSPDBPath = new CVSPDBPath();
                sRelativePath = "";
                CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "Invalid Handle (null)");
                return false;
            }
            if (!(objHandle is CVSPSDBcannerHandle))
            {
                cvSPDBPath = new CVSPDBPath();
                sRelativePath = "";
                CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "Invalid Handle type, {0}",objHandle.GetType().ToString());
                return false;
            }          
            CVSPSDBcannerHandle objScanDBHandle = objHandle as CVSPSDBcannerHandle;
            // Dispatches on the mode fixed when the handle was created; any other mode falls
            // through to an empty false result.
            switch (objScanDBHandle.m_dbScanmode)
            {
                case CVSPDBScannerMode.Farm:
                    return GetNext_LocalFarm(objScanDBHandle,out cvSPDBPath,out sRelativePath);
                case CVSPDBScannerMode.Servers:
                    return GetNext_Servers(objScanDBHandle, out cvSPDBPath, out sRelativePath);
            }
            cvSPDBPath = new CVSPDBPath();
            sRelativePath = "";
            return false;
        }

        /// <summary>
        /// Builds a Servers-mode handle whose result set holds two element nodes named after the
        /// farm type and "SharePointServer"; no tree dump is read.
        /// </summary>
        private bool Scan_Servers(CVSPDBPath path, out CVSPSDBcannerHandle scanHandle)
        {
            scanHandle = new CVSPSDBcannerHandle(CVSPDBScannerMode.Servers, path);
            XmlDocument xmlDoc = new XmlDocument();
            XmlDeclaration decl = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
            xmlDoc.InsertBefore(decl, xmlDoc.DocumentElement);
            //SPFarmConfig
            string sFarmTypeName = SPFarm.Local.TypeName;   //SPFarmConfig
            XmlNode rootNode = xmlDoc.CreateNode(XmlNodeType.Element, sFarmTypeName, "");
            // The nodes are created but not appended to the document; GetNext_Servers uses only
            // their names.
            scanHandle.m_hashResultSet.Add(rootNode);

            //SharePointServer
            rootNode = xmlDoc.CreateNode(XmlNodeType.Element, "SharePointServer", "");
            scanHandle.m_hashResultSet.Add(rootNode);

            //Set enumerator of result set
            if (scanHandle.m_hashResultSet.Count == 0) return false;
            scanHandle.m_iEnumerator = scanHandle.m_hashResultSet.GetEnumerator();
            return true;
        }
        private bool GetNext_Servers(CVSPSDBcannerHandle scanHandle,out CVSPDBPath fullPath,out string relativePath)
        {
            // False means the handle or its enumerator is missing or the enumeration is exhausted;
            // callers loop until false.
            if (!(scanHandle != null && scanHandle.m_iEnumerator != null ? scanHandle.m_iEnumerator.MoveNext():false))
            {
                fullPath = new CVSPDBPath();
                relativePath = "";
                return false;
            }
            // Unlike GetNext_LocalFarm, the path is built from the node name alone, without the
            // scanned parent path.
            fullPath = new CVSPDBPath((scanHandle.m_iEnumerator.Current as XmlNode).Name);
            relativePath = fullPath.GetRelativeSPPath(scanHandle.m_scanDBPath);
            return true;
        }
    	protected virtual bool Scan_LocalFarm(CVSPDBPath cvSPDBParentPath, out CVSPSDBcannerHandle scanDBHandle)
        {
            try 
            {
                scanDBHandle = new CVSPSDBcannerHandle(CVSPDBScannerMode.Farm, cvSPDBParentPath);
                ClearLastDBScannerError();
                //Get only if not populated
                if (cvSPDBParentPath.IsFarmRoot() || m_cvSPSDBcannerHandle == null)
                {
                    
                    CVSPDBTreeFormatter objFormatter = null;
                    //we are forced to dump SharePoint tree into TEMP folder
                    string sTempPath = Path.GetTempPath();
                    // Full backup settings pointed at the temp folder, with the individual item
                    // limited to the farm object so the tree covers the farm.
                    SPBackupSettings backupSettings = SPBackupRestoreSettings.GetBackupSettings(sTempPath, "Full");
                    backupSettings.IndividualItem = SPFarm.Local.TypeName; ;
                    //Open up the tree dumps
                    Guid backupID = SPBackupRestoreConsole.CreateBackupRestore(backupSettings);               
                    try
                    {
                    //format formatter

                    GetFromatter(out objFormatter);
                    objFormatter.SqlOnRemoteServer = m_bSqlOnRemoteServer;
                    // The console walks the operation's component tree and passes each item to the
                    // formatter, which builds the XML.
                    SPBackupRestoreConsole.FormatTree(backupID, objFormatter);
                    //Get Formatted xml string..
                    string xmlString = objFormatter.GetXmlString();
                    CVSPLogger.DebugLow(MethodBase.GetCurrentMethod().Name, xmlString);

                    //Cache the dumped tree here (TEMP folder)
                    string cvspSPDBBrowser_fileName = sTempPath + "\\"+"Browse.Xml";
                    // Same file name on every fresh dump, so the previous copy is overwritten.
                    objFormatter.SaveXML(cvspSPDBBrowser_fileName);// alway stamp on the same fram. No appending, always overwritten in scanning.
                    }
                    finally
                    {
                        SPBackupRestoreConsole.Remove(backupID);
                    }
                    //Cache it
                    scanDBHandle.m_xmlDocument = objFormatter.GetXMLDocument();
                    // Makes this handle the cache, so later non-root scans share its document.
                    m_cvSPSDBcannerHandle = scanDBHandle;
                }
                else
                {
                    //Use previous cached -- cache local scanned result to scanDBHandle
                    scanDBHandle.m_xmlDocument = m_cvSPSDBcannerHandle.m_xmlDocument;
                }
         
                // Parses the cached document and fills the result set with the child nodes found
                // under the parent's XML path.
                CVSPDBPath cvSPDBPath = new CVSPDBPath(scanDBHandle.m_xmlDocument);
                cvSPDBPath.GetChildNodes(cvSPDBParentPath.GetXmlPath(), ref scanDBHandle.m_hashResultSet);
                
                //ROOT NODE
                if (cvSPDBParentPath.IsFarmRoot())
                {
                    // An empty farm root counts as failure; an empty non-root node still succeeds,
                    // and its first GetNext call returns false.
                    if (scanDBHandle.m_hashResultSet.Count == 0)
                        return false;
                }
                
                //Set iEnumerator
                scanDBHandle.m_iEnumerator = scanDBHandle.m_hashResultSet.GetEnumerator();

                return true;
            }                

            catch (NullReferenceException ex)
            {
                // Both handlers record the failure the same way: the log entry, the message text,
                // and a fixed message ID with the message as its argument.
                CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "Exception - {0}", ex.ToString());
                SetLastDBError(ex.Message);
                m_lastDBscannererror.MessageID = 452985043;
                m_lastDBscannererror.AddArguments(ex.Message);
                // A null handle signals the failure to Scan, which passes null back to its caller.
                scanDBHandle = null;
                return false;
            }            
            catch (Exception ex)
            {
                CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "Exception - {0}", ex.ToString());
                SetLastDBError(ex.Message);
                m_lastDBscannererror.MessageID = 452985043;
                m_lastDBscannererror.AddArguments(ex.Message);
                scanDBHandle = null;
                return false;
            }        
        }

        protected virtual bool GetNext_LocalFarm(CVSPSDBcannerHandle cvScanDBHandle, out CVSPDBPath cvSPDBFullPath, out string sRelativePath)
        {
            // Same end-of-enumeration test as GetNext_Servers; false also covers a handle with no
            // enumerator.
            if (!(cvScanDBHandle != null && cvScanDBHandle.m_iEnumerator != null ? cvScanDBHandle.m_iEnumerator.MoveNext():false))
            {
                cvSPDBFullPath = new CVSPDBPath();
                sRelativePath = "";
                return false;
            }
            
            // The full path is built from the child node's name combined with the scanned parent
            // path, and the relative path is then derived from that parent.
            cvSPDBFullPath = new CVSPDBPath((cvScanDBHandle.m_iEnumerator.Current as XmlNode).Name, cvScanDBHandle.m_scanDBPath); 
            //Relative path
            sRelativePath = cvSPDBFullPath.GetRelativeSPPath(cvScanDBHandle.m_scanDBPath);
            return true;
        }
        /// <summary>
        /// Virtual factory called once per fresh dump, letting subclasses supply their own
        /// formatter.
        /// </summary>
        protected virtual void GetFromatter(out CVSPDBTreeFormatter cvspDBFormatter)
        {
           cvspDBFormatter = new CVSPDBTreeFormatter();
        }
    }
}
