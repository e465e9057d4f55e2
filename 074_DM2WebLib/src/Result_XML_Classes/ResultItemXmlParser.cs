/*
 * Reads a resultItem element into a ResultItem. GetAttributeValues maps each known attribute to a
 * property and converts numbers and Unix times on the way. GetSubNodes then reads from the same
 * reader until the closing tag. Each appSpecific, security or tags child is parsed by its own
 * ParseXML and attached with AddResultStructure. A child that fails makes the whole parse return
 * false.
 */
using System;
using System.Xml;

namespace DM2WebLib.Result_XML_Classes
{
	internal class ResultItemXMLParser : dmResultBaseXMLParser
	{
		#region Constructor
		public ResultItemXMLParser()
		{
		}
		#endregion
	
		#region Private Interface
		protected override bool CheckCorrectNodeType(XmlTextReader xmlr)
		{
			if(!xmlr.Name.Equals("resultItem", StringComparison.OrdinalIgnoreCase))
			{
				return false;
			}
			return true;
		}

		protected override bool GetSubNodes(ref XmlTextReader xmlr, ref object objInstance)
		{
			ResultItem resultItem = objInstance as ResultItem;
			if(resultItem == null)
			{
				return false;
			}
			
			// The switch tests the reader's current node name. Nodes with any other name,
			// including text and whitespace, are passed over without effect.
			while(xmlr.Read())
			{
                switch (xmlr.Name)
                {
                    case "appSpecific":
                        AppTypeSpecific appSpecific = new AppTypeSpecific();
                        if (!appSpecific.ParseXML(ref xmlr))
                        {
                            return false;
                        }
                        resultItem.AddResultStructure(appSpecific);
                        break;
                    case "security":
                        Security security = new Security();
                        if (!security.ParseXML(ref xmlr))
                        {
                            return false;
                        }
                        resultItem.AddResultStructure(security);
                        break;
                    case "tags":
                        Tags tags = new Tags();
                        if (!tags.ParseXML(ref xmlr))
                        {
                            return false;
                        }
                        resultItem.AddResultStructure(tags);
                        break;
                    // Reaching the closing resultItem tag is the only successful exit. A nested
                    // opening resultItem tag throws instead.
                    case "resultItem":
                        if (xmlr.NodeType == XmlNodeType.EndElement)
                        {
                            return true;
                        }
                        else
                        {
                            throw new System.ApplicationException("Wrong XML Format, No end tag <\\resultItem> found");
                        }
                } // switch
			} // while
			// End of input without the closing tag throws.
			throw new System.ApplicationException("Error Parsing Query XML; No end tag for resultItem is present");
		}

		protected override bool GetAttributeValues(ref XmlTextReader xmlr, ref object objInstance)
		{
			ResultItem objResultItem = objInstance as ResultItem;
			if(objResultItem == null)
			{
				return false;
			}

			// Empty values are skipped and the property keeps its constructor default. Numbers
			// that fail TryParse are skipped the same way. Unknown attributes, including the
			// builder's fileName and folderPath, are ignored.
			while(xmlr.MoveToNextAttribute())
			{
				switch(xmlr.Name)
				{
					case "filePath":
						if(xmlr.Value.Length > 0)
						{
							// The FilePath setter derives FolderPath and FileName from the full
							// path. For example, "/a/b.txt" gives folder "/a" and name "b.txt".
							objResultItem.FilePath = xmlr.Value ;
						}
						break;
					case "appType":
						if(xmlr.Value.Length > 0)
						{
							int appType;
							if(int.TryParse(xmlr.Value, out appType))
							{
								objResultItem.AppType = appType;
							}
						}
						break;
					case "appId":
						if(xmlr.Value.Length > 0)
						{
							int appId;
							if(int.TryParse(xmlr.Value, out appId))
							{
								objResultItem.AppId = appId;
							}
						}
						break;
					case "commcellNo":
						if(xmlr.Value.Length > 0)
						{
							int commCellNumber;
							if(int.TryParse(xmlr.Value, out commCellNumber))
							{
								objResultItem.CommCellNo = commCellNumber;
							}
						}
						break;
					case "clientId":
						if(xmlr.Value.Length > 0)
						{
							int clientId;
							if(int.TryParse(xmlr.Value, out clientId))
							{
								objResultItem.ClientId = clientId;
							}
						}
						break;
					case "pushError":
						if(xmlr.Value.Length > 0)
						{
							objResultItem.PushError = xmlr.Value;		
						}
						break;
					// The value is a byte count despite the attribute name. Assigning it to
					// SizeinBytes also sets SizeinKB to the whole kilobytes, so 2048 gives 2.
					case "sizeKB":
						if(xmlr.Value.Length > 0)
						{
							long size;
							if(long.TryParse(xmlr.Value, out size))
							{
								objResultItem.SizeinBytes = size;
							}
						}
						break;
					case "modifiedTime":
						if(xmlr.Value.Length > 0)
						{
							ulong modifiedDate;
							if(ulong.TryParse(xmlr.Value, out modifiedDate))
							{
								// The attribute holds Unix time as written by the builder. A value
								// of 0 comes back through UnixTimeToDateTime, not as
								// DateTime.MinValue.
								objResultItem.ModifiedTime = Utilities.UnixTimeToDateTime(modifiedDate);
							}
						}
						break;
					case "jobId":
						if(xmlr.Value.Length > 0)
						{
							ulong jobId;
							if(ulong.TryParse(xmlr.Value, out jobId))
							{
								objResultItem.JobId = jobId;
							}
						}
						break;
					case "ciJobId":
						if(xmlr.Value.Length > 0)
						{
							// Unlike the other numeric attributes, this value uses ulong.Parse. A
							// non-numeric or negative ciJobId throws out of the whole parse
							// instead of being skipped.
							objResultItem.CIJobId = ulong.Parse(xmlr.Value);
						}
						break;
					case "backupTime":
						if(xmlr.Value.Length > 0)
						{
							ulong backupTime;
							if(ulong.TryParse(xmlr.Value, out backupTime))
							{
								objResultItem.BackupTime = Utilities.UnixTimeToDateTime(backupTime);
							}
						}
						break;					
					case "aFileId":
						if(xmlr.Value.Length > 0)
						{
							ulong aFileId;
							if(ulong.TryParse(xmlr.Value, out aFileId))
							{
								objResultItem.AFileId = aFileId;
							}
						}
						break;						
					case "aFileOffset":
						if(xmlr.Value.Length > 0)
						{
							ulong aFileOffset;
							if(ulong.TryParse(xmlr.Value, out aFileOffset))
							{
								objResultItem.AFileOffset = aFileOffset;
							}
						}
						break;
					case "aFileLength":
						if(xmlr.Value.Length > 0)
						{
							ulong aFileLength;
							if(ulong.TryParse(xmlr.Value, out aFileLength))
							{
								objResultItem.AFileLength = aFileLength;
							}
						}
						break;
					case "dynTeaser":
						if(xmlr.Value.Length > 0)
						{
							// The teaser is stored whole. The 1024-character limit is applied only
							// when the builder writes it out.
							objResultItem.DynTeaser = xmlr.Value;	
						}
						break;					
					case "rank":
						if(xmlr.Value.Length > 0)
						{
							double rank;
							// The value is parsed with invariant culture and thousands separators
							// are allowed, so "1,234.5" reads as 1234.5.
							if(double.TryParse(xmlr.Value, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out rank))
							{
								objResultItem.Rank = rank;
							}
						}
						break;
					case "MIMEType":
						if(xmlr.Value.Length > 0)
						{
							objResultItem.MIMEType = xmlr.Value;
						}
						break;
				    // The documentId attribute holds the value stored as ContentId.
				    case "documentId":
						if(xmlr.Value.Length > 0)
						{
							objResultItem.ContentId = xmlr.Value;		
						}
						break;
                    case "viewsourceurl":
                        if (xmlr.Value.Length > 0)
                        {
                            objResultItem.ViewSourceURL = xmlr.Value;
                        }
                        break;
				}
			}
			return true;
		}
		#endregion

	}
}
