/*
 * Writes a Security object as a "security" element carrying a fileOwner attribute and no child
 * elements. The shared builder drives these hooks: it checks the type, opens the element, fills it
 * and closes it.
 */
using System.Xml;
using DM2ContentIndexingMsg;

namespace DM2WebLib.Result_XML_Classes
{
	/// <summary>
	/// Summary description for SecurityXMLBuilder.
	/// </summary>
	internal class SecurityXMLBuilder: dmResultBaseXMLBuilder
	{
		protected override bool CheckCorrectNodeType(IdmResultSetBase resultStructure)
		{
			// Comparing full type names matches Security exactly, so a subclass of Security is not
			// accepted here.
			if(resultStructure.GetType().ToString() == typeof(Security).ToString())
				return true;
			return false;
		}
		protected override bool StartThisNode(ref XmlTextWriter xmlw)
		{
			xmlw.WriteStartElement("security");
			return true;
		}
		protected override bool CloseThisNode(ref XmlTextWriter xmlw)
		{
			xmlw.WriteEndElement();
			return true;
		}
		protected override bool PopulateThisNode(ref XmlTextWriter xmlw, IdmResultSetBase resultStructure)
		{
			Security securityInfo = resultStructure as Security;
			if(securityInfo == null)
				return false;
			// The attribute name fileOwner is the one SecurityXMLParser reads back.
			xmlw.WriteAttributeString("fileOwner",securityInfo.FileOwner);
			
			return true;
		}

		protected override bool PopulateSubNodes(ref XmlTextWriter xmlw, IdmResultSetBase resultStructure)
		{
			// Security has no child elements to write.
			return true;
		}
	}
}
