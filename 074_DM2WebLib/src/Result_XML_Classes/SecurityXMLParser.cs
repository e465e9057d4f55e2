/*
 * Reads a "security" element back into a Security object. GetAttributeValues copies a non-empty
 * fileOwner attribute. GetSubNodes then skips any content until it reaches the element's end tag.
 */
using System;
using System.Xml;

namespace DM2WebLib.Result_XML_Classes
{
	/// <summary>
	/// Summary description for SecurityXMLParser.
	/// </summary>
	internal class SecurityXMLParser: dmResultBaseXMLParser
	{
		protected override bool CheckCorrectNodeType(XmlTextReader xmlr)
		{
			// Matched case-insensitively, while the end-tag match in GetSubNodes is
			// case-sensitive.
			if (!xmlr.Name.Equals("security",StringComparison.OrdinalIgnoreCase))
				return false;
			return true;
		}
		protected override bool GetSubNodes(ref XmlTextReader xmlr, ref object objInstance)
		{
			Security objTemp = objInstance as Security;
			if(objTemp == null)
				return false;

			while (xmlr.Read())
			{
				// Nodes with other names are skipped; a nested start tag named security throws.
				switch (xmlr.Name)
				{
					case "security":
					if(xmlr.NodeType == XmlNodeType.EndElement)
						return true;
					else
						throw(new ApplicationException("Wrong XML Format, No end tag <\\security> found" ));
				}
			}
			// Reached when the reader runs out of nodes before the security end tag.
			throw(new ApplicationException("Error Parsing Query XML; No end tag for security is present" ));
		}
		protected override bool GetAttributeValues(ref XmlTextReader xmlr, ref object objInstance)
		{
			Security objTemp = objInstance as Security;
			if(objTemp == null)
				return false;
			while(xmlr.MoveToNextAttribute())
			{
				switch(xmlr.Name)
				{
					case "fileOwner":
					// An empty fileOwner leaves the owner null, so the object then fails
					// ValidatePrivateData; attributes with other names are ignored.
					if(xmlr.Value.Length > 0)
					{
						objTemp.FileOwner = xmlr.Value;
					}
					break;
				}
			}
			return true;
		}
	}
}
