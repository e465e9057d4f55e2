/*
 * Root result object for a search response. Its two children, ProccessingInformation and
 * ResultItems, are built by ResultSetXMLBuilder and read by ResultSetXMLParser.
 */
using System;

namespace DM2WebLib.Result_XML_Classes
{
	[Serializable]
	public class ResultSet : dmResultBase 
	{
		#region Overridden abstract methods for xml building

		protected override bool CreateXMLBuilder(out IXMLBuilder xmlbuilder)
		{
			xmlbuilder = new ResultSetXMLBuilder();
			if(xmlbuilder == null)
			{
				return false;
			}
			return true;
		}

		protected override bool CreateXMLParser(out IXMLParser xmlParser)
		{
			xmlParser =  new ResultSetXMLParser();
			return true;
		}

		protected override bool ValidatePrivateData()
		{
			return true;
		}
		/// <summary>
		/// Only ProccessingInformation and ResultItems may be attached as children. Any other type
		/// is reported as an error.
		/// </summary>
		protected override ValidationReturnTypes ValidateAgainstChildData(IdmResultSetBase resultStructure, bool modifyRequest)
		{
			string resultSetType = resultStructure.GetType().ToString();
			if(resultSetType == typeof(ProccessingInformation).ToString())
			{
				return ValidationReturnTypes.acceptable;
			}
			else if (resultSetType == typeof(ResultItems).ToString())
			{
				return ValidationReturnTypes.acceptable;
			}
			return ValidationReturnTypes.error;
		}

		#endregion

		#region Overridden abstract methods for xml parsing

		/// <summary>
		/// Both ProccessingInformation and ResultItems are required. The builder therefore throws
		/// if either one is missing, while any other type counts as optional.
		/// </summary>
		internal override bool IsOptionalSubNode(Type nodeType)
		{
			if(nodeType == typeof(ProccessingInformation))
			{
				return false;
			}
			if(nodeType == typeof(ResultItems))
			{
				return false;
			}
			return true;
		}
		#endregion
	}
}
