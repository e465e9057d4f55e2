/*
 * Writes a Tags object as a "tags" element with no attributes and lets each Tag child write itself
 * inside it through BuildChainedXML.
 */
using System;
using System.Xml;
using DM2ContentIndexingMsg;

namespace DM2WebLib.Result_XML_Classes
{
	/// <summary>
	/// Summary description for TagsXMLBuilder.
	/// </summary>
	internal class TagsXMLBuilder : dmResultBaseXMLBuilder
	{
		protected override bool CheckCorrectNodeType(IdmResultSetBase resultStructure)
		{
			if(resultStructure.GetType().ToString() == typeof(Tags).ToString())
				return true;
			return false;
		}
		protected override bool StartThisNode(ref XmlTextWriter xmlw)
		{
			xmlw.WriteStartElement("tags");
			return true;
		}
		protected override bool CloseThisNode(ref XmlTextWriter xmlw)
		{
			xmlw.WriteEndElement();
			return true;
		}
		protected override bool PopulateThisNode(ref XmlTextWriter xmlw, IdmResultSetBase resultStructure)
		{
			return true;
		}
		
		protected override bool PopulateSubNodes(ref XmlTextWriter xmlw, IdmResultSetBase resultStructure)
		{

			Tags tags = resultStructure as Tags;
			if(tags == null)
				return false;

			// If the lookup gives null, the node is accepted only when Tag is optional, which Tags
			// reports it is; otherwise building throws.
			IdmResultSetBase[] tagNodes = tags.GetNodeList(typeof(Tag).ToString());
			if(tagNodes == null)
			{
				if(!tags.IsOptionalSubNode(typeof(Tag)))
					throw new InvalidOperationException("Node information not right");
			}
			else
			{
				// Entries that are not Tag are skipped, and the first Tag that fails to build
				// stops the loop with false.
				foreach(IdmResultSetBase resultStructureTemp in tagNodes)
				{
					Tag tagInfo = resultStructureTemp as Tag;
					if(tagInfo != null)
					{
						if(!tagInfo.BuildChainedXML(ref xmlw))
							return false;
					}
				}
			}
			return true;
		}
	}
}
