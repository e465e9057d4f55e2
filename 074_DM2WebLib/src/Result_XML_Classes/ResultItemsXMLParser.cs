/*
 * Reads a resultItems element by creating one ResultItem for each resultItem child and adding it
 * to the ResultItems container. Reading stops at the closing resultItems tag.
 */
using System;
using System.Xml;

namespace DM2WebLib.Result_XML_Classes
{
	internal class ResultItemsXMLParser : dmResultBaseXMLParser
	{
		#region Constructor
		public ResultItemsXMLParser()
		{
		}
		#endregion
	
		#region Protected Interface
		protected override bool CheckCorrectNodeType(XmlTextReader xmlr)
		{
			if(!xmlr.Name.Equals("resultItems", StringComparison.OrdinalIgnoreCase))
			{
				return false;
			}
			return true;
		}

		protected override bool GetSubNodes(ref XmlTextReader xmlr, ref object objInstance)
		{
			ResultItems resultItems = objInstance as ResultItems;
			if(resultItems == null)
			{
				return false;
			}
			
			while(xmlr.Read())
			{
				switch(xmlr.Name)
				{
					// The new item reads its own subtree from the shared reader, so after it
					// returns the loop continues past that item's end tag.
					case "resultItem":
						ResultItem resultItem = new ResultItem();
						if(!resultItem.ParseXML(ref xmlr))
						{
							return false;
						}
						resultItems.AddResultStructure(resultItem);
						break;
					// A closing resultItems tag ends the parse successfully. An opening
					// resultItems tag nested inside this one throws.
					case "resultItems":
						if(xmlr.NodeType == XmlNodeType.EndElement)
						{
							return true;
						}
						else
						{
							throw new System.ApplicationException("Wrong XML Format, No end tag <\\resultItems> found");
						}
				}

			}
			throw new System.ApplicationException("Error Parsing Query XML; No end tag for resultItems is present");
		}

		/// <summary>
		/// The element has no attributes to read, so this step always succeeds.
		/// </summary>
		protected override bool GetAttributeValues(ref XmlTextReader xmlr, ref object objInstance)
		{
			return true;
		}
		#endregion

	}
}
