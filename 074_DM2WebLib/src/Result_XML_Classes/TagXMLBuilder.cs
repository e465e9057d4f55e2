/*
 * Writes a Tag as a "tag" element carrying id and userId attributes and no child elements. The
 * shared builder calls these hooks in turn to check the type, open the element, fill it and close
 * it.
 */
using System.Xml;
using DM2ContentIndexingMsg;

namespace DM2WebLib.Result_XML_Classes
{
	/// <summary>
	/// Summary description for TagXMLBuilder.
	/// </summary>
	internal class TagXMLBuilder : dmResultBaseXMLBuilder
	{
		protected override bool CheckCorrectNodeType(IdmResultSetBase resultStructure)
		{
			// Exact type name match, so a subclass of Tag is not built here.
			if(resultStructure.GetType().ToString() == typeof(Tag).ToString())
				return true;
			return false;
		}
		protected override bool StartThisNode(ref XmlTextWriter xmlw)
		{
			xmlw.WriteStartElement("tag");
			return true;
		}
		protected override bool CloseThisNode(ref XmlTextWriter xmlw)
		{
			xmlw.WriteEndElement();
			return true;
		}
		protected override bool PopulateThisNode(ref XmlTextWriter xmlw, IdmResultSetBase resultStructure)
		{
			Tag tagInfo = resultStructure as Tag;
			if(tagInfo == null)
				return false;
			// The attribute names id and userId are the ones TagXMLParser reads back.
			xmlw.WriteAttributeString("id",tagInfo.TagID);
			xmlw.WriteAttributeString("userId",tagInfo.UserID);

			
			return true;
		}

		protected override bool PopulateSubNodes(ref XmlTextWriter xmlw, IdmResultSetBase resultStructure)
		{
			// A tag has no child elements to write.
			return true;
		}
	}
}
