/*
 * Serializes an AppTypeAdmin query node as an appTypes element. The id attribute holds AppTypeID,
 * and each stored subclient id becomes one subclient child element carrying the id in val. The
 * base builder calls these overrides in a fixed order: type check, open, attributes, children,
 * close.
 */
using System.Xml;
namespace DM2WebLib.Query_XML_Classes
{
	/// <summary>
    /// Builds an XML for AppTypeAdmin
	/// </summary>
    public class AppTypeAdminXMLBuilder : dmQueryBaseXMLBuilder
    {
        protected override bool CheckCorrectNodeType(IdmQueryBase queryStructure)
        {
            if (queryStructure.GetType().ToString() == typeof(AppTypeAdmin).ToString())
                return true;
            return false;
        }

       
        protected override bool StartThisNode(ref XmlTextWriter xmlw)
        {
            xmlw.WriteStartElement("appTypes");
            return true;
        }

        protected override bool CloseThisNode(ref XmlTextWriter xmlw)
        {
            xmlw.WriteEndElement();
            return true;
        }

        /// <summary>
        /// This runs before PopulateSubNodes, and the order matters: the writer accepts attributes
        /// only while the start tag is still open, so writing id after a child element would fail.
        /// </summary>
        protected override bool PopulateThisNode(ref XmlTextWriter xmlw, IdmQueryBase queryStructure)
        {
            AppTypeAdmin myNode = queryStructure as AppTypeAdmin;
            if (myNode == null)
            {
                return false;
            }

            xmlw.WriteAttributeString( "id", myNode.AppTypeID.ToString() );
            return true;
        }

        protected override bool PopulateSubNodes(ref XmlTextWriter xmlw, IdmQueryBase queryStructure)
        {
            AppTypeAdmin myNode = queryStructure as AppTypeAdmin;
            if (myNode == null)
            {
                return false;
            }

            // Build XML for subclients
            if (myNode.SubclientList != null && myNode.SubclientList.Length > 0)
            {
                // For subclients 5 and 9 this writes subclient val="5" and then subclient val="9",
                // in the order they were inserted.
                foreach (uint i in myNode.SubclientList)
                {
            		xmlw.WriteStartElement("subclient");
		            xmlw.WriteAttributeString("val", i.ToString());
                    xmlw.WriteEndElement();
                }
            }
        
            return true;
        }
    }
}
