/*
 * Reads a "tag" element back into a Tag. The id and userId attributes fill the two IDs, and
 * GetSubNodes then reads on until the end tag named tag.
 */
using System;
using System.Xml;

namespace DM2WebLib.Result_XML_Classes
{
	/// <summary>
	/// Summary description for TagXMLParser.
	/// </summary>
	internal class TagXMLParser: dmResultBaseXMLParser
	{
		protected override bool CheckCorrectNodeType(XmlTextReader xmlr)
		{
			// Matched case-insensitively, while the end-tag match in GetSubNodes is
			// case-sensitive.
			if (!xmlr.Name.Equals("tag",StringComparison.OrdinalIgnoreCase))
				return false;
			return true;
		}
		protected override bool GetSubNodes(ref XmlTextReader xmlr, ref object objInstance)
		{
			Tag objTemp = objInstance as Tag;
			if(objTemp == null)
				return false;

			while (xmlr.Read())
			{
				// Nodes with other names are skipped; a nested start tag named tag throws.
				switch (xmlr.Name)
				{
					case "tag":
					if(xmlr.NodeType == XmlNodeType.EndElement)
						return true;
					else
						throw(new ApplicationException("Wrong XML Format, No end tag <\\tag> found" ));
				}
			}
			// Reached when the stream ends before the tag's end tag.
			throw(new ApplicationException("Error Parsing Query XML; No end tag for tag is present" ));
		}
		protected override bool GetAttributeValues(ref XmlTextReader xmlr, ref object objInstance)
		{
			Tag objTemp = objInstance as Tag;
			if(objTemp == null)
				return false;
			while(xmlr.MoveToNextAttribute())
			{
				switch(xmlr.Name)
				{
					case "id":
					// An empty value is skipped, so the matching ID keeps whatever it held before;
					// attributes with other names are ignored.
					if(xmlr.Value.Length > 0)
					{
						objTemp.TagID = xmlr.Value;
					}
					break;
					case "userId":
					if(xmlr.Value.Length > 0)
					{
						objTemp.UserID = xmlr.Value;
					}
					break;
				}
			}
			return true;
		}
	}
}
