/*
 * Parses a proccessingInfo element into a ProccessingInformation object by overriding the
 * dmResultBaseXMLParser hooks. GetAttributeValues copies the element's attributes into the query
 * id, keyword string, hit counts, paging values and search hint. GetSubNodes then reads child
 * elements from the same reader until the matching end tag. Navigator children are parsed by their
 * own ParseXML and attached with AddResultStructure, and appliedBuckets children add a bucket
 * name.
 */
using System;
using System.Xml;

namespace DM2WebLib.Result_XML_Classes
{
	internal class ProccessingInformationXMLParser : dmResultBaseXMLParser
	{
		#region Constructor
		public ProccessingInformationXMLParser()
		{
		}
		#endregion

		#region Private Interface
		protected override bool CheckCorrectNodeType(XmlTextReader xmlr)
		{
			if(!xmlr.Name.Equals("proccessingInfo", StringComparison.OrdinalIgnoreCase))
			{
				return false;
			}
			return true;
		}

		protected override bool GetSubNodes(ref XmlTextReader xmlr, ref object objInstance)
		{
			ProccessingInformation pInfo = objInstance as ProccessingInformation;
			if(pInfo == null)
			{
				return false;
			}
			
			while(xmlr.Read())
			{
				switch(xmlr.Name)
				{
					case "appliedBuckets":
						// The bucket added is the name of the first attribute, not its value: for
						// example, <appliedBuckets sales="1"/> adds "sales". An element with no
						// attributes adds nothing.
						if(xmlr.MoveToFirstAttribute())
						{
							if(xmlr.Name.Length > 0)
							{
								pInfo.AppliedBuckets.Add(xmlr.Name);
							}
						}
						break;
					case "navigator":
						Navigator simpleNavigator = new Navigator();
						// The navigator consumes its own subtree from the shared reader. If it
						// fails, the whole parse returns false at once, and nothing further is
						// read.
						if(!simpleNavigator.ParseXML(ref xmlr))
						{
							return false;
						}
						pInfo.AddResultStructure(simpleNavigator);
						break;
					case "proccessingInfo":
						// Only the closing tag ends the loop successfully. A second opening
						// proccessingInfo tag inside this one is treated as malformed and throws.
						if(xmlr.NodeType == XmlNodeType.EndElement)
						{
							return true;
						}
						else
						{
							throw new System.ApplicationException("Wrong XML Format, No end tag <\\proccessingInfo> found");
						}
				}

			}
			// Running out of input before the end tag is an error rather than a partial result.
			throw new System.ApplicationException("Error Parsing Query XML; No end tag for proccessingInfo is present");
		}

		protected override bool GetAttributeValues(ref XmlTextReader xmlr, ref object objInstance)
		{
			ProccessingInformation pInfo = objInstance as ProccessingInformation;
			if(pInfo == null)
			{
				return false;
			}

			// An empty value leaves the property unchanged, and so does a number that fails to
			// parse. For example, totalHits="-5" fails ulong.TryParse, so TotalHits keeps its
			// prior value. Attributes not listed here are ignored.
			while(xmlr.MoveToNextAttribute())
			{
				switch(xmlr.Name)
				{
					case "searchRequestId":
						if(xmlr.Value.Length > 0)
						{
							pInfo.QueryId = xmlr.Value;
						}
						break;
					case "keyWords":
						if(xmlr.Value.Length > 0)
						{
							pInfo.KeyWordString = xmlr.Value;
						}
						break;
					case "totalHits":
						if(xmlr.Value.Length > 0)
						{
							ulong hits;
							if(ulong.TryParse(xmlr.Value, out hits))
							{
								pInfo.TotalHits = hits;
							}
						}
						break;
					case "fromResultOffset":
						if(xmlr.Value.Length > 0)
						{
							ulong hits;
							if(ulong.TryParse(xmlr.Value, out hits))
							{
								pInfo.FromResultOffset = hits;
							}
						}
						break;
					case "pageSize":
						if(xmlr.Value.Length > 0)
						{
							ulong size;
							if(ulong.TryParse(xmlr.Value, out size))
							{
								pInfo.PageSize = size;
							}
						}
						break;
					case "searchHint":
						if(xmlr.Value.Length > 0)
						{
							pInfo.SearchHint = xmlr.Value;
						}
						break;
					case "sampledHits":
						if(xmlr.Value.Length > 0)
						{
							ulong sampledHits;
							if(ulong.TryParse(xmlr.Value, out sampledHits))
							{
								pInfo.SamplingHits = sampledHits;
							}
						}
						break;
				}
			}
			return true;
		}
		#endregion
	}
}
