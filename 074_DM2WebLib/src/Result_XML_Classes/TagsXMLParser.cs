/*
 * Reads a "tags" element into a Tags object. Each "tag" child goes to a new Tag's ParseXML and is
 * added to the parent, until the closing tags element is reached.
 */
using System;
using System.Xml;

namespace DM2WebLib.Result_XML_Classes
{
	/// <summary>
	/// Summary description for TagsXMLParser.
	/// </summary>
	internal class TagsXMLParser: dmResultBaseXMLParser
	{
		protected override bool CheckCorrectNodeType(XmlTextReader xmlr)
		{
			if (!xmlr.Name.Equals("tags",StringComparison.OrdinalIgnoreCase))
				return false;
			return true;
		}
		protected override bool GetSubNodes(ref XmlTextReader xmlr, ref object objInstance)
		{
			Tags objTemp = objInstance as Tags;
			if(objTemp == null)
				return false;

			while (xmlr.Read())
			{
				switch (xmlr.Name)
				{
					case "tag":
					Tag tagInfo = new Tag();
					// A failing child throws here rather than returning false, and so does a
					// failed add to the parent.
					if(!tagInfo.ParseXML(ref xmlr))
						throw(new ApplicationException("Error parsing the Tag Node"));
					else
					{
						if(!objTemp.AddResultStructure(tagInfo))
							throw(new ApplicationException("Error adding the Tag Node to parent"));
					}
					break;

					// Only the end tag finishes the parse; a nested tags start tag throws.
					case "tags":
					if(xmlr.NodeType == XmlNodeType.EndElement)
						return true;
					else
						throw(new ApplicationException("Wrong XML Format, No end tag <\\tags> found" ));
				}
			}
			// If the stream ends before the closing tag, the parse still reports success with the
			// tags read so far.
			return true;
		}
		protected override bool GetAttributeValues(ref XmlTextReader xmlr, ref object objInstance)
		{
			return true;
		}
	}
}
