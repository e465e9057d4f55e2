/*
 * Builds the farm tree for the 2010 object model, collapsing items that share an ObjectGroup into
 * one XML node per group. For each item, PreObject runs first and resets the per-item flags, and
 * the GetEncodedObjectNameToUse call inside it sets m_bGroupedNode. Object then reads those flags,
 * so the two must be called in that order for the same item. The first member of a group goes
 * through the base PreObject and gets group attributes. Later members only append their display
 * names to the GroupedItems attribute. Content and config databases are skipped when
 * m_bSqlOnRemoteServer is set.
 */
using System;
using System.Reflection;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using System.Xml;
using Microsoft.SharePoint.Administration.Backup;
using CVSPUtilsNamespace;


namespace RenteRo
{
    public class CVSPDBTreeFormatter2010 : CVSPDBTreeFormatter
    {
        /// <summary>
        /// Set by GetEncodedObjectNameToUse: true when the last item it named belongs to an
        /// ObjectGroup and is not the root.
        /// </summary>
        bool m_bGroupedNode = false;
        /// <summary>
        /// True when a node for the current item's group is already in m_xmlDocument; reset at the
        /// start of each PreObject.
        /// </summary>
        bool m_bGroupNodeExists = false;
        /// <summary>
        /// Depth of the most recent grouped item, written as the Depth attribute of a new group
        /// node.
        /// </summary>
        int m_nGroupedItemsDepth = 0;
        public override string PreObject(SPBackupRestoreObject spBackupRestore, int nDepth)
        {
            m_bGroupNodeExists = false;
            m_bItemSkipped = false;
            string sOutput;
            if (spBackupRestore.IsRoot)
                sOutput = base.PreObject(spBackupRestore, nDepth);
            else
            {
                // Skipped items return no output and set m_bItemSkipped, so that Object can also
                // emit nothing for them.
                if (m_bSqlOnRemoteServer && CVSPUtils.IsContentOrConfigDb(spBackupRestore.IBackupRestore))
                {
                    m_bItemSkipped = true;
                    CVSPLogger.DebugLow(MethodInfo.GetCurrentMethod().Name, "Skipping {0}",
                    GetEncodedObjectNameToUse(spBackupRestore));
                    return string.Empty;
                }
                try
                {
                    // This call must come before m_bGroupedNode is tested below, because it is
                    // what sets that flag for the current item.
                    string sObjectName = GetEncodedObjectNameToUse(spBackupRestore);
                    string sParentPath = GetFormattedParentPath(spBackupRestore);
                    if (m_bGroupedNode)
                    {

                        // Later members of a group find the node made by the first member and
                        // produce no output of their own.
                        m_bGroupNodeExists = IsGroupedNodeExist(sParentPath, sObjectName);
                        m_nGroupedItemsDepth = nDepth;
                    }

                    if (m_bGroupNodeExists)
                    {
                        sOutput = string.Empty;
                        return sOutput;
                    }
                    sOutput = base.PreObject(spBackupRestore, nDepth);
                }
                catch (Exception Ex)
                {
                    CVSPLogger.Error(MethodInfo.GetCurrentMethod().Name,
                        "Caught exeption Error {0}. StackTrace {1}",
                        Ex.Message, Ex.StackTrace);
                    // On failure the item is logged as an error and contributes no output, instead
                    // of aborting the whole tree.
                    sOutput = string.Empty;
                }
            }

        return sOutput;
        }

        public override string Object(SPBackupRestoreObject spBackupRestore, int nDepth)
        {
            // Ungrouped items use the base behavior unchanged.
            if (!m_bGroupedNode)
                return base.Object(spBackupRestore, nDepth);

            if (m_bItemSkipped)
                return string.Empty;

            if (m_bGroupNodeExists)
            {
                // Adds this member to the existing list, e.g. "Search" becomes "Search, Index".
                XmlNode xNodeAttribute = m_xmlCurrentNode.Attributes.GetNamedItem("GroupedItems");
                xNodeAttribute.Value = xNodeAttribute.Value + ", " + spBackupRestore.DisplayName;
            }
            else
            {
                // First member of the group: fill the attribute table, then apply it to the
                // current node.
                UpdateAttributeList(spBackupRestore, nDepth);
                CreateAttributesForCurrentNode();
            }
            return string.Empty;
        }

        protected override string GetEncodedObjectNameToUse(SPBackupRestoreObject spBackupRestore)
        {
            string sEncodedName = "";
            if (spBackupRestore.Information.ObjectGroup.Length == 0 || spBackupRestore.IsRoot)
            {
                m_bGroupedNode = false;
                return base.GetEncodedObjectNameToUse(spBackupRestore);
            }

            string sObjectGroup = "[" + spBackupRestore.Information.ObjectGroup + "]";
            // Brackets are not legal in XML names, so EncodeLocalName escapes them (for example
            // "[" becomes "_x005B_"); the result is also the node name used in the XPath lookup.
            sEncodedName = XmlConvert.EncodeLocalName(sObjectGroup);

            m_bGroupedNode = true;
            return sEncodedName;
        }

        private bool IsGroupedNodeExist(string sParentPath, string sNodeName)
        {
            // The encoded names form an XPath under the parent path; an invalid expression or any
            // other exception counts as no existing node.
            string sPath = sParentPath + "/" + sNodeName;
            try
            {
                XmlNode xChildNode;
                xChildNode = m_xmlDocument.SelectSingleNode(sPath);
                if (xChildNode == null)
                    return false;
                return true;
            }
            catch
            {
                return false;
            }
        }



        private void UpdateAttributeList(SPBackupRestoreObject spBackupRestore, int nDepth)
        {
            string sDescription = "Collection of components grouped together for backup and restore.";
            string sType = "Backup Group";
            string sGroupItems = "";

            if (m_bGroupNodeExists)
            {
                sGroupItems = string.Format(("{0},{1}"),
                    m_hashAttrbiuteListForNode["GroupedItems"].ToString(), spBackupRestore.DisplayName);
            }
            else
            {
                sGroupItems = spBackupRestore.DisplayName;
            }
            // The group keys are assigned after PopulateAttributeList, so anything it stored under
            // these keys is replaced; Name gets the raw group name, not the bracketed encoded
            // form.
            PopulateAttributeList(spBackupRestore, nDepth);
            m_hashAttrbiuteListForNode["Name"] = spBackupRestore.Information.ObjectGroup;
            m_hashAttrbiuteListForNode["Type"] = sType;
            m_hashAttrbiuteListForNode["Description"] = sDescription;
            m_hashAttrbiuteListForNode["GroupedItems"] = sGroupItems;
            // Uses the depth recorded in PreObject instead of the nDepth argument.
            m_hashAttrbiuteListForNode["Depth"] = m_nGroupedItemsDepth;
            m_hashAttrbiuteListForNode["DisableUserSelection"] = "True";
        }
    }
}
