/*
 * Represents a resultItems element that holds any number of ResultItem children.
 * ResultItemsXMLBuilder writes it and ResultItemsXMLParser reads it.
 */
using System;

namespace DM2WebLib.Result_XML_Classes
{
	[Serializable]
	public class ResultItems : dmResultBase
	{
		#region Overridden abstract methods for xml building

		protected override bool CreateXMLBuilder(out IXMLBuilder xmlbuilder)
		{
			xmlbuilder = new ResultItemsXMLBuilder();
			if(xmlbuilder == null)
			{
				return false;
			}
			return true;
		}

		protected override bool CreateXMLParser(out IXMLParser xmlParser)
		{
			xmlParser =  new ResultItemsXMLParser();
			return true;
		}

		protected override bool ValidatePrivateData()
		{
			return true;
		}
		/// <summary>
		/// ResultItem is the only child type accepted. Anything else is reported as an error.
		/// </summary>
		protected override ValidationReturnTypes ValidateAgainstChildData(IdmResultSetBase resultStructure, bool modifyRequest)
		{
			if(resultStructure.GetType().ToString() == typeof(ResultItem).ToString())
			{
				return ValidationReturnTypes.acceptable;
			}
			return ValidationReturnTypes.error;
		}
		
		#endregion

		#region Overridden abstract methods for xml parsing
		
		/// <summary>
		/// ResultItem is excluded from the base class's uniqueness check, so a second or later item
		/// is not treated as a duplicate. Other type names defer to the base.
		/// </summary>
		protected override bool CheckUniqueNodeAlreadyPresent(string typeName)
		{
			if(typeName == typeof(ResultItem).ToString())
			{
				return false;
			}
			return base.CheckUniqueNodeAlreadyPresent (typeName);
		}

		/// <summary>
		/// This marks ResultItem as a repeatable child type, so the builder retrieves items with
		/// GetNodeList.
		/// </summary>
		protected override bool IsMultipleSubNodeType(string nodeTypeString)
		{
			if(nodeTypeString == typeof(ResultItem).ToString())
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Every child type counts as optional, so an element with zero items is valid.
		/// </summary>
		internal override bool IsOptionalSubNode(Type nodeType)
		{
			if(nodeType == typeof(ResultItem))
			{
				return true;
			}
			return true;
		}
		#endregion
	}
}
