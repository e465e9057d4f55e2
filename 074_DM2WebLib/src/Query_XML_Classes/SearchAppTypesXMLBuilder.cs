/*
 * Writes a SearchAppTypes object as a searchAppTypes element whose attributes hold each flag as
 * "1" or "0"; the element has no children.
 */
using System.Xml;

namespace DM2WebLib.Query_XML_Classes
{
    internal class SearchAppTypesXMLBuilder : dmQueryBaseXMLBuilder
    {
        #region Private Methods

        /// <summary>
        /// Matches the exact type name, so subclasses are rejected.
        /// </summary>
        protected override bool CheckCorrectNodeType(IdmQueryBase queryStructure)
        {
            if (queryStructure.GetType().ToString() == typeof(SearchAppTypes).ToString())
            {
                return true;
            }
            return false;
        }

        protected override bool StartThisNode(ref XmlTextWriter xmlw)
        {
            xmlw.WriteStartElement("searchAppTypes");
            return true;
        }

        protected override bool CloseThisNode(ref XmlTextWriter xmlw)
        {
            xmlw.WriteEndElement();
            return true;
        }

        protected override bool PopulateThisNode(ref XmlTextWriter xmlw, IdmQueryBase queryStructure)
        {
            SearchAppTypes searchAppTypes = queryStructure as SearchAppTypes;

            if (searchAppTypes == null)
            {
                return false;
            }

            // With All set, only the four top-level attributes are written, each as "1", and the
            // seven sub-flag attributes are left out. The All flag itself is never written, so
            // parsing this output yields All false with the four top-level flags set.
            if (searchAppTypes.All)
            {
                xmlw.WriteAttributeString("eMail", "1");
                xmlw.WriteAttributeString("file", "1");
                xmlw.WriteAttributeString("lotus", "1");
                xmlw.WriteAttributeString("sharepoint", "1");
            }
            else
            {
                // Without All, every one of the eleven flags is written; for example, EMail and
                // ExEMailArchived set give eMail="1" and eMailArchived="1", with the other nine
                // written as "0".
                xmlw.WriteAttributeString("eMail", searchAppTypes.EMail ? "1" : "0");
                xmlw.WriteAttributeString("file", searchAppTypes.FileSystem ? "1" : "0");
                xmlw.WriteAttributeString("lotus", searchAppTypes.LotusNotes ? "1" : "0");
                xmlw.WriteAttributeString("sharepoint", searchAppTypes.SharePoint ? "1" : "0");
                xmlw.WriteAttributeString("sharepointArchived", searchAppTypes.SPArchived ? "1" : "0");
                xmlw.WriteAttributeString("sharepointBackedup", searchAppTypes.SPBackedUp ? "1" : "0");
                xmlw.WriteAttributeString("filesArchived", searchAppTypes.FileArchived ? "1" : "0");
                xmlw.WriteAttributeString("filesBackedup", searchAppTypes.FilesBackedUp ? "1" : "0");
                xmlw.WriteAttributeString("eMailArchived", searchAppTypes.ExEMailArchived ? "1" : "0");
                xmlw.WriteAttributeString("eMailBackedup", searchAppTypes.ExEMailBackedup ? "1" : "0");
                xmlw.WriteAttributeString("eMailJournaled", searchAppTypes.ExEMailJournaled ? "1" : "0");
            }
            return true;
        }

        /// <summary>
        /// This node has no child elements to write.
        /// </summary>
        protected override bool PopulateSubNodes(ref XmlTextWriter xmlw, IdmQueryBase queryStructure)
        {
            return true;
        }

        #endregion
    }
}
