/*
 * Drives a scan of a database path and then hands back the results one at a time. Scan gets a
 * handle from Scan_LocalFarm. GetNext checks that handle and, based on the handle's mode, passes
 * it to the farm or the servers iterator. Each iterator steps the handle's enumerator and turns
 * the current XML node's name into a full path and a path relative to the scan root. Callers call
 * Scan once, then call GetNext until it returns false. The same handle type is also held in a
 * field so that xmlScanedResults can read and write its XML document.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.SharePoint.Administration;
using System.Xml;
using System.Reflection;

using CVSPUtilsNamespace;
using MileRelInterfaceNamespace;

namespace RenteRo
{
    public partial class CVSPDBScanner
    {
        public bool SqlOnRemoteServer
        {
            set 
            {
                m_bSqlOnRemoteServer = value;
            }
        }

        /// <summary>
        /// Sets the handle that xmlScanedResults reads from and writes to.
        /// </summary>
        public CVSPSDBcannerHandle DBcannerHandle
        {
            set
            {
                m_cvSPSDBcannerHandle = value;
            }
        }

        /// <summary>
        /// The field starts as null, so DBcannerHandle must be set before either accessor is used,
        /// or the access throws NullReferenceException.
        /// </summary>
        public XmlDocument xmlScanedResults
        {
            get
            {
                return m_cvSPSDBcannerHandle.m_xmlDocument;
            }
            set
            {
                m_cvSPSDBcannerHandle.m_xmlDocument = value;
            }
        }

        /// <summary>
        /// Changes the existing message object in place, so a reference already returned by
        /// GetLastDBScannerError sees the cleared state.
        /// </summary>
        public void ClearLastDBScannerError()
        {
            m_lastDBscannererror.MessageID = 0;
            m_lastDBscannererror.arguments = new List<string>();
         }

        public void SetLastDBError(string error)
        {
            // Stores null as an empty string, so GetLastDBError returns "" rather than null after
            // a null is set here.
            if (error == null) error = "";
            m_lastDBerror = error;
        }

        public string GetLastDBError()
        {
            return m_lastDBerror;
        }

        public CMessageInfo GetLastDBScannerError()
        {
            // The field is public and may have been set to null from outside, so a fresh message
            // is created on demand.
            if (m_lastDBscannererror == null)
            {
                m_lastDBscannererror = new CMessageInfo();
            }
            return m_lastDBscannererror;
        }

        //public func

        virtual public bool Scan( CVSPDBPath cvSPDBPath, out Object objHandle )
        {
            bool bresult = false;  
            CVSPSDBcannerHandle tmpHandle = null;
            
            CVSPLogger.Error( MethodBase.GetCurrentMethod().Name, "Path = {0}", new object[1] { cvSPDBPath.GetXmlPath() });             

            // A failed scan gives the caller a null handle, so no GetNext call is made with a
            // partly built one.
            bresult = Scan_LocalFarm( cvSPDBPath, out tmpHandle );

            if (!bresult )
            {
               objHandle = null;
               return false;
            }
            objHandle = tmpHandle;
            return bresult;

        }
        
        /// <summary>
        /// Each false return also sets cvSPDBPath to an empty path and sRelativePath to "", so the
        /// out values are always assigned.
        /// </summary>
        virtual public bool GetNext( Object objHandle, out CVSPDBPath cvSPDBPath, out string sRelativePath )
        {
            if ( objHandle == null )
            {
                cvSPDBPath = new CVSPDBPath();
                sRelativePath = "";
                CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "Invalid Handle (null)");
                return false;
            }
            
            if ( !( objHandle is CVSPSDBcannerHandle ) )
            {
                cvSPDBPath = new CVSPDBPath();
                sRelativePath = "";
                CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "Invalid Handle type, {0}", new object[1] { objHandle.GetType().ToString() });
                return false;
            }

            CVSPSDBcannerHandle cvScanDBHandle = objHandle as CVSPSDBcannerHandle;

            // Any mode other than Farm or Servers ends the iteration at once and logs nothing.
            switch ( cvScanDBHandle.m_dbScanmode ) 
            {
                case CVSPDBScannerMode.Farm:
                   return GetNext_LocalFarm ( cvScanDBHandle, out cvSPDBPath, out sRelativePath );
                case CVSPDBScannerMode.Servers:
                   return GetNext_Servers ( cvScanDBHandle, out cvSPDBPath, out sRelativePath );
                default:
                   cvSPDBPath = new CVSPDBPath();
                   sRelativePath = "";
                   return false;
            }        
        }

        /// <summary>
        /// Assigned only through SqlOnRemoteServer and is protected, so derived classes can read
        /// it.
        /// </summary>
        protected bool m_bSqlOnRemoteServer = false;

        public CMessageInfo m_lastDBscannererror = new CMessageInfo();
        public string m_lastDBerror = "";

        //private func
        private bool Scan_Servers( CVSPDBPath path, out CVSPSDBcannerHandle scanHandle )
        {
            //init scan mode
            scanHandle = new CVSPSDBcannerHandle( CVSPDBScannerMode.Servers, path );

            //init iterator
            XmlDocument xmlTempDoc = new XmlDocument();

            XmlDeclaration xmldecl;
            xmldecl = xmlTempDoc.CreateXmlDeclaration("1.0", "utf-8", null );
            // The new document has no root yet, so DocumentElement is null and the declaration is
            // added as the document's first node.
            xmlTempDoc.InsertBefore(xmldecl, xmlTempDoc.DocumentElement);

            // The nodes are never attached to the document; only their names are used, one for the
            // local farm's type name and one for "SharePointServer".
            XmlNode nodeFarm = xmlTempDoc.CreateNode( XmlNodeType.Element, SPFarm.Local.TypeName, "" ); //result output nodes
            scanHandle.m_hashResultSet.Add( nodeFarm );

            nodeFarm = xmlTempDoc.CreateNode( XmlNodeType.Element, "SharePointServer", "" ); //result output nodes
            scanHandle.m_hashResultSet.Add( nodeFarm );

            if ( scanHandle.m_hashResultSet.Count == 0 ) return false;
            
            // GetNext_Servers calls MoveNext before it reads Current, so the enumerator starts
            // before the first node.
            scanHandle.m_iEnumerator = ( (IEnumerator )scanHandle.m_hashResultSet.GetEnumerator() );
            return true;    
        }

        private bool GetNext_Servers ( CVSPSDBcannerHandle scanHandle, out CVSPDBPath fullPath, out string relativePath )
        {
            if ( scanHandle == null || scanHandle.m_iEnumerator == null || ! scanHandle.m_iEnumerator.MoveNext () )
            {
                fullPath = new CVSPDBPath();
                relativePath = "";
                return false;
            }

            // Builds the path from the node name alone, without the scan root, unlike the farm
            // iterator.
            fullPath = new CVSPDBPath( ((XmlNode)scanHandle.m_iEnumerator.Current).Name );
            relativePath = fullPath.GetRelativeSPPath ( scanHandle.m_scanDBPath );
            return true;

        }

        virtual protected bool GetNext_LocalFarm ( CVSPSDBcannerHandle cvScanDBHandle, out CVSPDBPath cvSPDBFullPath, out string sRelativePath )
        {
            if ( cvScanDBHandle == null || cvScanDBHandle.m_iEnumerator == null || ! cvScanDBHandle.m_iEnumerator.MoveNext () )
            {
                cvSPDBFullPath = new CVSPDBPath();
                sRelativePath = "";
                return false;
            }

            // Passes the scan root along with the node name when building the full path, then
            // works out the relative path against that same root.
            cvSPDBFullPath = new CVSPDBPath( ((XmlNode)cvScanDBHandle.m_iEnumerator.Current).Name , cvScanDBHandle.m_scanDBPath);
            sRelativePath = cvSPDBFullPath.GetRelativeSPPath ( cvScanDBHandle.m_scanDBPath );
            return true;
        }

        /// <summary>
        /// Virtual so that a derived scanner can supply a different formatter; the default is a new
        /// tree formatter.
        /// </summary>
        virtual protected void GetFromatter( out CVSPDBTreeFormatter cvspDBFormatter )
        {
            cvspDBFormatter = new CVSPDBTreeFormatter();
        }
        

        CVSPSDBcannerHandle m_cvSPSDBcannerHandle = null;
    }
    


}
