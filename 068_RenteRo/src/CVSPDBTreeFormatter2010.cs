using System;
using System.Xml;
using System.Reflection;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Administration.Backup;
using CVSPUtilsNamespace;

namespace RenteRo
{
    /// <summary>
    /// Merges objects that share an ObjectGroup into a single "[group]" element and lists the
    /// member display names in its GroupedItems attribute.
    /// </summary>
    public class CVSPDBTreeFormatter2010 : CVSPDBTreeFormatter
    {
        #region Private Members

        private Boolean m_bGroupedNode = false;
        private Boolean m_bGroupNodeExists = false;
        private int m_nGroupedItemsDepth = 0;

        #endregion

        #region Private Methods

        /// <summary>
        /// This method is called by formatter before the treeview formatter is used to process SPBackupRestoreObject sObject
        /// </summary>
        /// <param name="spBackupRestore"></param>
        /// <param name="nDepth"></param>
        /// <returns></returns>
        override public string PreObject(SPBackupRestoreObject spBackupRestore, 
            int nDepth)
        {
            // Reset for each object so that a value from the previous object does not make a new
            // group look as if it already exists.
            m_bGroupNodeExists = false;
            m_bItemSkipped = false;            

            // First time hit for root node just return
            // Parent Tree component will be added to root node only
            if (spBackupRestore.IsRoot == true)
            {
                // The root is never grouped or skipped, so the base class handles it directly.
                return base.PreObject(spBackupRestore, nDepth);
            }

            if (m_bSqlOnRemoteServer == true &&
                CVSPUtils.IsContentOrConfigDb(spBackupRestore.IBackupRestore) == true)
            {
                m_bItemSkipped = true;
                CVSPLogger.DebugLow(MethodBase.GetCurrentMethod().Name,
                "Skipping {0}",
                (this.GetEncodedObjectNameToUse(spBackupRestore)));

                return string.Empty;
            }
                                        
            try
            {
                ///////////////////////////////////////////
                // Get the new node name to use in the tree view.
                String sEncodedParamName = this.GetEncodedObjectNameToUse(spBackupRestore);

                // Retrieve its parent node from xml doc
                String sParentPath = this.GetFormattedParentPath(spBackupRestore);

                // Check if grouped node
                if (m_bGroupedNode == true)
                {
                    m_bGroupNodeExists = this.IsGroupedNodeExist(sParentPath, sEncodedParamName);
                    // The group element keeps the depth of the object that first created it;
                    // UpdateAttributeList writes this value.
                    m_nGroupedItemsDepth = nDepth;
                }

                // If node exists setup attribute list accordingly...
                if (m_bGroupNodeExists == true)
                {
                    // Node Already Exists in Tree...
                    // Do Nothing!
                    return string.Empty;
                }

                ///////////////////////////////////////////

                // We don't add BackupContext object in current
                // tree view node for next level childen addition                
                return base.PreObject(spBackupRestore, nDepth);

            }
            catch (System.Exception excep)
            {
                CVSPLogger.Error(MethodBase.GetCurrentMethod().Name,
                    "Caught exeption Error {0}. StackTrace {1}", excep.Message, excep.StackTrace);

            }
           
            return string.Empty;
        }

        /// <summary>
        /// Override this method to aggregate items and build tree
        /// </summary>
        /// <param name="spBackupRestore"></param>
        /// <param name="nDepth"></param>
        /// <returns></returns>
        override public string Object(SPBackupRestoreObject spBackupRestore, 
            int nDepth)
        {
            XmlNode xmlNode;
            if (m_bGroupedNode == false)
            {
                return base.Object(spBackupRestore, nDepth);
            }

            if (m_bItemSkipped == true)
                 return string.Empty;

            // Add to list
            if (m_bGroupNodeExists == true)
            {
                // Node Already Exists in Tree...
                // update attribute "[GroupedItems]"
                xmlNode = m_xmlCurrentNode.Attributes.GetNamedItem(K_ATTRIB_GRP_ITEMS);
                // Existing members are joined with ", ".
                xmlNode.Value = xmlNode.Value + ", " + spBackupRestore.DisplayName;
            }
            else
            {
                // Create New Node
                this.UpdateAttributeList(spBackupRestore, nDepth);
                this.CreateAttributesForCurrentNode();
            }
            return string.Empty;
        }

        #endregion

        #region Override Methods

        /// <summary>
        /// This function is called to get the Encoded object name to use in tree
        /// </summary>
        /// <param name="spBackupRestore"></param>
        /// <returns></returns>
        override protected string GetEncodedObjectNameToUse(SPBackupRestoreObject spBackupRestore)
        {
            string sName = "";

            if ((spBackupRestore.Information.ObjectGroup.Length == 0 || spBackupRestore.IsRoot))
            {
                m_bGroupedNode = false;
                return base.GetEncodedObjectNameToUse(spBackupRestore);
            }

            string sGroupName = "[" + spBackupRestore.Information.ObjectGroup + "]";
            // The brackets are not valid in element names, so they are encoded; the same encoding
            // is used in the XPath lookup.
            sName = XmlConvert.EncodeLocalName(sGroupName);
            // This flag is a side effect that PreObject and Object depend on, so each call changes
            // the state of the object being processed.
            m_bGroupedNode = true;
            return sName;
        }
        #endregion

        #region Protected Helper Methods

        /// <summary>
        /// This function returns if temp grouped node exist or not.
        /// </summary>
        /// <param name="sParentPath"></param>
        /// <param name="sNodeName"></param>
        /// <returns></returns>
        private Boolean IsGroupedNodeExist(string sParentPath, string sNodeName)
        {
            // Set up new parent path to search for...
            string sNewParentPath = sParentPath + "/" + sNodeName;
            try
            {
                XmlNode xmlNode = m_xmlDocument.SelectSingleNode(sNewParentPath);

                if (xmlNode == null)
                    return false;

                return true;
            }
            catch
            {
                // Exception happens if node doesn't exist...
                // Ignore exeption and return false...
                return false;
            }
        }

        private void UpdateAttributeList(SPBackupRestoreObject spBackupRestore, int nDepth)
        {
            string sObjDescription = "Collection of components grouped together for backup and restore.";
            string sObjectType = "Backup Group";
            string sGroupItems ="";

            // Add items to group now if not created...
            if (m_bGroupNodeExists == true)
            {
                // This branch cannot run, because Object calls this method only when the group
                // element does not yet exist.
                sGroupItems = string.Format("{0},{1}", m_hashAttrbiuteListForNode[K_ATTRIB_GRP_ITEMS].ToString(),
                    spBackupRestore.DisplayName);
            }
            else
            {
                sGroupItems = spBackupRestore.DisplayName;
            }

            base.PopulateAttributeList(spBackupRestore, nDepth);

            // Update Elements of Attributes and Values not updated by base class PopulateAttributeList
            m_hashAttrbiuteListForNode[K_ATTRIB_OBJ_NAME] = spBackupRestore.Information.ObjectGroup;
            m_hashAttrbiuteListForNode[K_ATTRIB_OBJ_TYPE] = sObjectType;
            m_hashAttrbiuteListForNode[K_ATTRIB_DESCP] = sObjDescription;
            m_hashAttrbiuteListForNode[K_ATTRIB_GRP_ITEMS] = sGroupItems;

            // Update Grouped Items Depth...
            m_hashAttrbiuteListForNode[K_ATTRIB_DEPTH] = m_nGroupedItemsDepth;

            // Group elements are marked so that users cannot select them directly.
            m_hashAttrbiuteListForNode[K_DISABLE_SELECTION] = "True";
 
        }
        #endregion
    }
}
