/*
 * Writes a ResultSet as the DM2ContentIndexing_SearchResponse root element. It writes the
 * processing information first and the result items second, each through that child's own
 * BuildChainedXML. The root element itself carries no data attributes, only the namespace
 * declaration written in StartThisNode.
 */
using System;
using System.Xml;

namespace DM2WebLib.Result_XML_Classes
{
	internal class ResultSetXMLBuilder : dmResultBaseXMLBuilder
	{

		#region protected member methods
		
		protected override bool CheckCorrectNodeType(IdmResultSetBase resultStructure)
		{
			if(resultStructure.GetType().ToString() == typeof(ResultSet).ToString())
			{
				return true;
			}
			return false;
		} 
		
		protected override bool StartThisNode(ref XmlTextWriter xmlw)
		{
			// The element name here is the response's root tag, and the xmlns:xsi attribute
			// declares the standard XML Schema instance namespace on that root.
			xmlw.WriteStartElement("DM2ContentIndexing_SearchResponse");
			xmlw.WriteAttributeString("xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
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
			ResultSet objResultSet = resultStructure as ResultSet;
			if(objResultSet == null)
			{
				return false;
			}
			
			// ResultSet.IsOptionalSubNode marks ProccessingInformation as required, so a missing
			// one throws InvalidOperationException instead of being skipped.
			ProccessingInformation objProccessingInformation = objResultSet.GetNode(typeof(ProccessingInformation).ToString()) as ProccessingInformation;
			if(objProccessingInformation == null)
			{
                if (!objResultSet.IsOptionalSubNode(typeof(ProccessingInformation)))
                {
                    throw new InvalidOperationException("Node information not right");
                }
			}
			else
			{
				if(!objProccessingInformation.BuildChainedXML(ref xmlw))
				{
					return false;
				}
			}
			
			// ResultItems is also required and is written after the processing information. If it
			// is missing, this throws InvalidOperationException after the processing information
			// has already been written.
			ResultItems objResultItems = objResultSet.GetNode(typeof(ResultItems).ToString()) as ResultItems;
			if(objResultItems == null)
			{
                if (!objResultSet.IsOptionalSubNode(typeof(ResultItems)))
                {
                    throw new InvalidOperationException("Node information not right");
                }
			}
			else
			{
				if(!objResultItems.BuildChainedXML(ref xmlw))
				{
					return false;
				}
			}
			return true;
		}
		#endregion
	}
}
