/*
 * Writes a ResultItems container as a resultItems element with no attributes. Each contained
 * ResultItem is written in turn by its own BuildChainedXML.
 */
using System;
using System.Xml;

namespace DM2WebLib.Result_XML_Classes
{
	internal class ResultItemsXMLBuilder : dmResultBaseXMLBuilder
	{
		#region protected member methods

		protected override bool CheckCorrectNodeType(IdmResultSetBase resultStructure)
		{
			if(resultStructure.GetType().ToString() == typeof(ResultItems).ToString())
			{
				return true;
			}
			return false;
		} 

		protected override bool StartThisNode(ref XmlTextWriter xmlw)
		{
			xmlw.WriteStartElement("resultItems");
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
			ResultItems objResultItems = resultStructure as ResultItems;
			if(objResultItems == null)
			{
				return false;
			}
			
			// A null list is allowed because ResultItems reports ResultItem as optional. In that
			// case the element is written with no children.
			IdmResultSetBase[] resultItemList = objResultItems.GetNodeList(typeof(ResultItem).ToString());
			if(resultItemList == null)
			{
                if (!objResultItems.IsOptionalSubNode(typeof(ResultItem)))
                {
                    throw new InvalidOperationException("Node information not right");
                }
			}
			else
			{
				// Items are written in list order. The first item that fails stops the loop, and
				// the later items are not written.
				foreach(IdmResultSetBase resultItem in resultItemList)
				{
					ResultItem itemUnit = resultItem as ResultItem;
					if(!itemUnit.BuildChainedXML(ref xmlw))
					{
						return false;
					}
				}
			}
            return true;
		}
		#endregion
	}
}
