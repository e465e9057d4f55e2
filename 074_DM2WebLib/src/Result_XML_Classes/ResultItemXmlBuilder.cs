/*
 * Writes a ResultItem as a resultItem element through the dmResultBaseXMLBuilder hooks.
 * PopulateThisNode turns the item's properties into attributes, and PopulateSubNodes appends the
 * Tags, AppTypeSpecific and Security children through their own BuildChainedXML. The attribute
 * names are the ones ResultItemXMLParser reads back. The parser rebuilds folder and file names
 * from filePath rather than from the fileName and folderPath attributes written here.
 */
using System;
using System.Xml;

namespace DM2WebLib.Result_XML_Classes
{
	internal class ResultItemXMLBuilder : dmResultBaseXMLBuilder
	{
		#region protected member methods

		protected override bool CheckCorrectNodeType(IdmResultSetBase resultStructure)
		{
			// Types are compared by their full name strings, so only the exact ResultItem type
			// matches. A subclass is rejected.
			if(resultStructure.GetType().ToString() == typeof(ResultItem).ToString())
			{
				return true;
			}
			return false;
		} 

		protected override bool StartThisNode(ref XmlTextWriter xmlw)
		{
			xmlw.WriteStartElement("resultItem");
			return true;

		}

		protected override bool CloseThisNode(ref XmlTextWriter xmlw)
		{
			xmlw.WriteEndElement();
			return true;
		}
		protected override bool PopulateThisNode(ref XmlTextWriter xmlw, IdmResultSetBase resultStructure)
		{
			ResultItem objResultItem = resultStructure as ResultItem;
			if(objResultItem == null)
			{
				return false;
			}
			// WriteRaw skips the writer's own escaping, so the attribute text is exactly what
			// ConvertToValidXML returns.
			xmlw.WriteStartAttribute("filePath");
			xmlw.WriteRaw(Utilities.ConvertToValidXML(objResultItem.FilePath));
			xmlw.WriteEndAttribute();

            xmlw.WriteStartAttribute("fileName");
            xmlw.WriteRaw(Utilities.ConvertToValidXML(objResultItem.FileName));
            xmlw.WriteEndAttribute();

            xmlw.WriteStartAttribute("folderPath");
            xmlw.WriteRaw(Utilities.ConvertToValidXML(objResultItem.FolderPath));
            xmlw.WriteEndAttribute();

			xmlw.WriteAttributeString("appType", objResultItem.AppType.ToString());
			xmlw.WriteAttributeString("appId", objResultItem.AppId.ToString());
			xmlw.WriteAttributeString("commcellNo", objResultItem.CommCellNo.ToString());
			xmlw.WriteAttributeString("clientId", objResultItem.ClientId.ToString());			
			xmlw.WriteAttributeString("pushError", objResultItem.PushError);			
            // The attribute named sizeKB carries the byte count. The parser reads it back into
            // SizeinBytes, whose setter also sets SizeinKB to whole kilobytes: 3000 bytes is
            // written as "3000" and reads back as SizeinKB 2.
            xmlw.WriteAttributeString("sizeKB" , objResultItem.SizeinBytes.ToString());
			xmlw.WriteAttributeString("documentId" , objResultItem.ContentId);

			// A null MIME type is still written, as an empty attribute, so the attribute is always
			// present.
			if(objResultItem.MIMEType != null)
			{
				xmlw.WriteAttributeString("MIMEType" , objResultItem.MIMEType);				
			}
			else
			{
				xmlw.WriteAttributeString("MIMEType" , "");				
			}

			// DateTime.MinValue marks an unset time and is written as 0. Any other value is
			// converted to Unix time, which the parser converts back with UnixTimeToDateTime.
			if(objResultItem.ModifiedTime != DateTime.MinValue)
			{
				xmlw.WriteAttributeString("modifiedTime", Utilities.DateTimeToUnixTime(objResultItem.ModifiedTime).ToString());
			}
			else
			{
				xmlw.WriteAttributeString("modifiedTime", 0.ToString());
			}

			xmlw.WriteAttributeString("jobId", objResultItem.JobId.ToString());			
			xmlw.WriteAttributeString("ciJobId", objResultItem.CIJobId.ToString());			
			if(objResultItem.BackupTime != DateTime.MinValue)
			{				
				xmlw.WriteAttributeString("backupTime", Utilities.DateTimeToUnixTime(objResultItem.BackupTime).ToString());
			}
			else
			{
				xmlw.WriteAttributeString("backupTime", 0.ToString());
			}

			xmlw.WriteAttributeString("aFileId", objResultItem.AFileId.ToString());
			xmlw.WriteAttributeString("aFileOffset", objResultItem.AFileOffset.ToString());			
			xmlw.WriteAttributeString("aFileLength", objResultItem.AFileLength.ToString());

			xmlw.WriteStartAttribute("dynTeaser");
			
			// Only the first 1024 characters of the teaser are written. For example, a
			// 1500-character teaser loses its last 476 characters.
			if ((objResultItem.DynTeaser != null) && (objResultItem.DynTeaser.Length > 1024)) 
				xmlw.WriteRaw(Utilities.ConvertToValidXML(objResultItem.DynTeaser.Substring(0, 1024)));
			else 
				xmlw.WriteRaw(Utilities.ConvertToValidXML(objResultItem.DynTeaser));

			xmlw.WriteEndAttribute();

			// Invariant culture keeps the decimal point: 0.75 is written as "0.75", never "0,75",
			// which matches the parser's InvariantCulture read.
			xmlw.WriteAttributeString("rank", objResultItem.Rank.ToString(System.Globalization.CultureInfo.InvariantCulture));

            // The viewsourceurl attribute is written even when unset, as an empty string.
            if (!string.IsNullOrEmpty(objResultItem.ViewSourceURL))
            {
                xmlw.WriteAttributeString("viewsourceurl", objResultItem.ViewSourceURL);
            }
            else
            {
                xmlw.WriteAttributeString("viewsourceurl", string.Empty);
            }
            
			return true;
		}
        protected override bool PopulateSubNodes(ref XmlTextWriter xmlw, IdmResultSetBase resultStructure)
		{			
			ResultItem docUnit = resultStructure as ResultItem;
			if(docUnit == null)
			{
				return false;
			}

			// Children are written in the order Tags, AppTypeSpecific, Security. A missing child
			// throws only if IsOptionalSubNode says it is required. ResultItem.IsOptionalSubNode
			// returns true for every type, so a missing child is simply skipped.
			Tags resultItemTags = docUnit.GetNode(typeof(Tags).ToString()) as Tags;
			if(resultItemTags == null)
			{
                if (!docUnit.IsOptionalSubNode(typeof(Tags)))
                {
                    throw new InvalidOperationException("Node information not right");
                }
			}
			else
			{
				if(!resultItemTags.BuildChainedXML(ref xmlw))
				{
					return false;
				}
			}
			
			AppTypeSpecific appSpecific = docUnit.GetNode(typeof(AppTypeSpecific).ToString()) as AppTypeSpecific;
			if(appSpecific == null)
			{
                if (!docUnit.IsOptionalSubNode(typeof(AppTypeSpecific)))
                {
                    throw new InvalidOperationException("Node information not right");
                }
			}
			else
			{
				if(!appSpecific.BuildChainedXML(ref xmlw))
				{
					return false;
				}
			}
			
			Security resultItemSecurity = docUnit.GetNode(typeof(Security).ToString()) as Security;
			if(resultItemSecurity == null)
			{
                if (!docUnit.IsOptionalSubNode(typeof(Security)))
                {
                    throw new InvalidOperationException("Node information not right");
                }
			}
			else
			{
				if(!resultItemSecurity.BuildChainedXML(ref xmlw))
				{
					return false;
				}
			}
			return true;
        }
		#endregion
	}
}
