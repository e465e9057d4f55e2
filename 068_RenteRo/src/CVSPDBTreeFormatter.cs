using System;
using System.Xml;
using System.Collections;
using System.Reflection;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Administration.Backup;
using Microsoft.SharePoint.Utilities;
using CVSPUtilsNamespace;
using System.IO;

namespace RenteRo
{
    /// <summary>
    /// Builds an XML tree of the farm's backup objects, one element per object nested under its
    /// parent, with each object's properties stored as attributes.
    /// </summary>
    public class CVSPDBTreeFormatter : IBackupRestoreTreeFormatter
    {
        #region Private Members

        /// <summary>
        /// XmlNode Keys
        /// </summary>
        protected const string K_ATTRIB_OBJ_ID = "ObjId";
        protected const string K_ATTRIB_OBJ_NAME = "Name";
        protected const string K_ATTRIB_GRP_ITEMS = "GroupedItems";
        protected const string K_ATTRIB_BKP_SELECT = "BackupSelectable";
        protected const string K_ATTRIB_REST_SELECT = "RestoreSelectable";
        protected const string K_ATTRIB_CAN_BKUP = "CanBackup";
        protected const string K_ATTRIB_CAN_REST = "CanRestore";
        protected const string K_ATTRIB_OBJ_TYPE = "Type";
        protected const string K_ATTRIB_DESCP = "Description";
        protected const string K_ATTRIB_REN_ON_REST = "MustRenameOnRestore";
        protected const string K_ATTRIB_DEPTH = "Depth";
        protected const string K_DISABLE_SELECTION = "DisableUserSelection";

        // Class Members
        protected bool m_bSqlOnRemoteServer = false;

        // XML Doc (tree) that will be formatted to store all the details required.
        protected XmlDocument m_xmlDocument;

        // XML Node representing each object that will be added to the tree (xml doc)
        protected XmlNode m_xmlParentNode;

        // Current Node to which attributes will be added to.
        protected XmlNode m_xmlCurrentNode;

        // Hash table for Attirbute list on node
        protected Hashtable m_hashAttrbiuteListForNode;

        /// <summary>
        /// Set by PreObject and read by the Object call that follows, so those two calls must stay
        /// paired for each object.
        /// </summary>
        protected bool m_bItemSkipped = false;
        #endregion


        #region Public Properties

        public bool SqlOnRemoteServer
        {
            set { m_bSqlOnRemoteServer = value; }
        }

        #endregion

        #region Constructor

        public CVSPDBTreeFormatter()
        {

            m_hashAttrbiuteListForNode = new Hashtable();

            m_xmlDocument = new XmlDocument();
            // The declaration is inserted before DocumentElement, which is still null here, so it
            // becomes the first node of the document.
            XmlDeclaration xmldecl = m_xmlDocument.CreateXmlDeclaration("1.0", "utf-8", null);

            // Add Declaration Before Document Element
            m_xmlDocument.InsertBefore(xmldecl, m_xmlDocument.DocumentElement);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// This method is called by formatter before the treeview formatter is used to process SPBackupRestoreObject sObject
        /// </summary>
        /// <param name="spBackupRestore"></param>
        /// <param name="nDepth"></param>
        /// <returns></returns>
        virtual public string PreObject(SPBackupRestoreObject spBackupRestore,
            int nDepth)
        {
            m_bItemSkipped = false;
            string sEncodedParamName, sParentPath;

            // A skipped object gets no element; m_xmlCurrentNode keeps pointing at the previous
            // node and Object returns early.
            if (m_bSqlOnRemoteServer == true &&
                CVSPUtils.IsContentOrConfigDb(spBackupRestore.IBackupRestore) == true)
            {
                m_bItemSkipped = true;
                CVSPLogger.DebugLow(MethodBase.GetCurrentMethod().Name,
                "Skipping {0}",
                (this.GetEncodedObjectNameToUse(spBackupRestore)));

                return string.Empty;
            }

            // Get the Encoded version of Paramater Object name to locate it in node tree.
            sEncodedParamName = this.GetEncodedObjectNameToUse(spBackupRestore);

            // If this is SPFarm creae the first node.
            if (spBackupRestore.IsRoot == true)
            {
                m_xmlCurrentNode = m_xmlDocument.CreateNode(XmlNodeType.Element, sEncodedParamName, "");
                m_xmlCurrentNode = m_xmlDocument.AppendChild(m_xmlCurrentNode);
            }
            else
            {
                // Retrieve its parent node from xml doc
                sParentPath = this.GetFormattedParentPath(spBackupRestore);

                // We don't add BackupContext object in current
                // tree view node for next level childen addition
                try
                {
                    // The parent path is an XPath built from encoded names, so the parent element
                    // must already exist; otherwise the null parent throws and the error is only
                    // logged.
                    m_xmlParentNode = m_xmlDocument.SelectSingleNode(sParentPath);
                    m_xmlCurrentNode = m_xmlDocument.CreateNode(XmlNodeType.Element, sEncodedParamName, "");
                    m_xmlParentNode.AppendChild(m_xmlCurrentNode);
                }
                catch (System.Exception excep)
                {
                    CVSPLogger.Error(MethodBase.GetCurrentMethod().Name,
                        "Caught exeption Error {0}. StackTrace {1}", excep.Message, excep.StackTrace);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Formatter calls the Object method for each SPBackupObject to do any additional processing required.
        /// </summary>
        /// <param name="spBackupRestore"></param>
        /// <param name="nDepth"></param>
        /// <returns></returns>
        virtual public string Object(SPBackupRestoreObject spBackupRestore, 
            int nDepth)
        {
            try
            {
                // The skip flag is taken from the PreObject call for this same object.
                if (m_bItemSkipped == true)
                    return string.Empty;

                this.PopulateAttributeList(spBackupRestore, nDepth);
                this.CreateAttributesForCurrentNode();
            }
            catch (System.Exception excep)
            {
                CVSPLogger.Error(MethodBase.GetCurrentMethod().Name,
                "Caught exeption for object {0}. Error {1}. StackTrace {2}", spBackupRestore.DisplayName, excep.Message, excep.StackTrace);
            }
            return string.Empty;
        }

        /// <summary>
        /// This is called before any child is processed. 
        /// </summary>
        /// <param name="spBackupRestore"></param>
        /// <param name="nDepth"></param>
        /// <returns></returns>
        virtual public string PreChildren(SPBackupRestoreObject spBackupRestore, 
            int nDepth)
        {
            return string.Empty;
        }

        /// <summary>
        /// This is called after each child has been processed.
        /// </summary>
        /// <param name="spBackupRestore"></param>
        /// <param name="nDepth"></param>
        /// <returns></returns>
        virtual public string PostChildren(SPBackupRestoreObject spBackupRestore, 
            int nDepth)
        {
            return string.Empty;
        }

        /// <summary>
        /// This is called after the object is processed.
        /// </summary>
        /// <param name="spBackupRestore"></param>
        /// <param name="nDepth"></param>
        /// <returns></returns>
        virtual public string PostObject(SPBackupRestoreObject spBackupRestore, 
            int nDepth)
        {
            return string.Empty;
        }

        #endregion

        #region Public Get DocumentObject Model

        /// <summary>
        /// Get XML document object model as string
        /// </summary>
        /// <returns></returns>
        virtual public string GetXmlString()
        {
            if (m_xmlDocument != null)
                return m_xmlDocument.OuterXml;
            else
                return string.Empty;
        }

        virtual public XmlDocument GetXMLDocument()
        {
            return m_xmlDocument;
        }

        virtual public bool SaveXML(string sFilePath)
        {
            try
            {
                // File.Delete does not throw when the file does not exist, so saving to a new path
                // works.
                File.Delete(sFilePath);
                m_xmlDocument.Save(sFilePath);
            }
            catch (System.Exception excep)
            {
                CVSPLogger.Error(MethodBase.GetCurrentMethod().Name,
                "Caught exeption during saving file {0}. Error {1}. StackTrace {2}", sFilePath, excep.Message, excep.StackTrace);

                return false;
            }

            return true;
        }
        #endregion

        #region Protected Methods
        
        /// <summary>
        /// This function is called to get the Encoded object name to use in tree
        /// </summary>
        /// <param name="spBackupRestore"></param>
        /// <returns></returns>
        protected virtual string GetEncodedObjectNameToUse(SPBackupRestoreObject spBackupRestore)
        {
            string sName = "";

            // Object names can hold spaces and other characters not allowed in element names;
            // encoding gives a valid element name that GetFormattedParentPath can rebuild the same
            // way.
            sName = XmlConvert.EncodeLocalName(spBackupRestore.Name);
            return sName;
        }

        /// <summary>
        /// This function gets the Parent path for the Node to use for XML insertion
        /// </summary>
        /// <param name="spBackupRestore"></param>
        /// <returns></returns>
        protected virtual string GetFormattedParentPath(SPBackupRestoreObject spBackupRestore)
        {
            // For example, a parent path of "Farm\Web App" becomes "Farm/Web_x0020_App", because
            // the space is encoded.
            string sParentPath = spBackupRestore.Parent.FullPath;
            string sNewParentPath = "";

            // Split the full parent path in individual name patters based on "\"
            char[] sep = { '\\' };
            string[] sSplittedNames = sParentPath.Split(sep);

            // Create a new parent path in such a way that all names are encoded.
            foreach (string sName in sSplittedNames)
                sNewParentPath = sNewParentPath + XmlConvert.EncodeLocalName(sName) + "/";

            // Trim the last "/"
            char[] sTrim = { '/' };
            sNewParentPath = sNewParentPath.TrimEnd(sTrim);

            return sNewParentPath;
        }

        /// <summary>
        /// Populate node attribute list for SPBackupRestore object.
        /// The Attribute list will be picked up in CreateAttributesForCurrentNode function to construct the xmlDocument.
        /// </summary>
        /// <param name="spBackupRestore"></param>
        /// <param name="nDepth"></param>
        protected virtual void PopulateAttributeList(SPBackupRestoreObject spBackupRestore, int nDepth)
        {

            String sObjDescription = spBackupRestore.Information.GetParameter("SPDescription") ?? string.Empty;
            String sObjectType = spBackupRestore.IBackupRestore.GetType().Name;

            // A new table is made for each object so attributes from the previous object do not
            // carry over.
            m_hashAttrbiuteListForNode = new Hashtable();

            m_hashAttrbiuteListForNode.Add(K_ATTRIB_OBJ_ID, spBackupRestore.Id.ToString());
            m_hashAttrbiuteListForNode.Add(K_ATTRIB_OBJ_NAME, spBackupRestore.DisplayName);
            // The base class leaves GroupedItems empty; the grouped formatter fills it with the
            // member names.
            m_hashAttrbiuteListForNode.Add(K_ATTRIB_GRP_ITEMS, string.Empty);
            m_hashAttrbiuteListForNode.Add(K_ATTRIB_BKP_SELECT, spBackupRestore.IBackupRestore.CanSelectForBackup.ToString());
            m_hashAttrbiuteListForNode.Add(K_ATTRIB_REST_SELECT, spBackupRestore.IBackupRestore.CanSelectForRestore.ToString());
            m_hashAttrbiuteListForNode.Add(K_ATTRIB_CAN_BKUP, spBackupRestore.CanBackup.ToString());
            m_hashAttrbiuteListForNode.Add(K_ATTRIB_CAN_REST, spBackupRestore.CanRestore.ToString());
            m_hashAttrbiuteListForNode.Add(K_ATTRIB_OBJ_TYPE, sObjectType);
            m_hashAttrbiuteListForNode.Add(K_ATTRIB_DESCP, sObjDescription);
            m_hashAttrbiuteListForNode.Add(K_ATTRIB_REN_ON_REST, spBackupRestore.MustRename.ToString());
            // Depth is stored as an int; CreateAttributesForCurrentNode turns every value into a
            // string with ToString.
            m_hashAttrbiuteListForNode.Add(K_ATTRIB_DEPTH, nDepth);

            // Set with the indexer so that an override can replace the value without a
            // duplicate-key exception.
            m_hashAttrbiuteListForNode[K_DISABLE_SELECTION] = "False";
        }

        /// <summary>
        /// Creates node attributes for current node
        /// </summary>
        protected virtual void CreateAttributesForCurrentNode()
        {
            // Hashtable order is not defined, so the order of the attributes in the XML can differ
            // from one run to the next.
            foreach (DictionaryEntry sAttribute in m_hashAttrbiuteListForNode)
                this.CreateAttributeForCurrentNode(sAttribute.Key.ToString(), sAttribute.Value.ToString());
        }

        /// <summary>
        /// Create Attribute for each node
        /// </summary>
        /// <param name="sAttribName"></param>
        /// <param name="sValue"></param>
        protected virtual void CreateAttributeForCurrentNode(string sAttribName, string sValue)
        {
            try
            {
                XmlNode newElem;
                newElem = m_xmlDocument.CreateNode(XmlNodeType.Attribute, sAttribName, "");
                newElem.Value = sValue;
                // SetNamedItem replaces an existing attribute of the same name instead of adding a
                // second one.
                m_xmlCurrentNode.Attributes.SetNamedItem(newElem);
            }
            catch (System.Exception excep)
            {
                CVSPLogger.Error(MethodBase.GetCurrentMethod().Name,
                "Caught exeption when adding attibute {0}. Error {1}. StackTrace {2}", sAttribName, excep.Message, excep.StackTrace);

            }
        }

        #endregion
    }
}
