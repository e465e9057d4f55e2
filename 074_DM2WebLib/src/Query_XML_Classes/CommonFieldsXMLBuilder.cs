/*
 * Serializes a CommonFields query structure into one cFieldsAllUsers XML element, by overriding
 * the steps of dmQueryBaseXMLBuilder. CheckCorrectNodeType accepts only the exact CommonFields
 * runtime type. StartThisNode opens the element, PopulateThisNode writes the scalar settings as
 * attributes, PopulateSubNodes appends repeated child elements and the chained SearchAppTypes
 * node, and CloseThisNode ends the element. XmlTextWriter takes attributes only while a start tag
 * is still open, so the attribute step must follow the opening of the element and come before any
 * child element is written. Enum settings map to fixed strings or numbers, and a value with no
 * matching case leaves its attribute out.
 */
using System;
using System.Xml;
using System.Text;

using DM2WebLib.Utils;
using Pelvevel.Utils;


namespace DM2WebLib.Query_XML_Classes
{
    /// <summary>
    /// Implements <see cref="DM2WebLib.Query_XML_Classes.IXMLBuilder"/> interface for the <see cref="DM2WebLib.Query_XML_Classes.CommonFields"/> structure.
    /// </summary>
    internal class CommonFieldsXMLBuilder : dmQueryBaseXMLBuilder
    {
        
        /// <summary>
        /// overriden from  dmQueryBaseXMLBuilder for verification of structure type
        /// </summary>
        /// <param name="queryStructure"></param>
        /// <returns></returns>
        protected override bool CheckCorrectNodeType(IdmQueryBase queryStructure)
	    {
            /// check to verify that the query structure being passed is the one that is desired.
		    if(queryStructure.GetType().ToString() == typeof(CommonFields).ToString())
                return true;
            else
                return false;
	    }
        

        /// <summary>
        /// overriden from  dmQueryBaseXMLBuilder for starting of XML node
        /// </summary>
        /// <param name="xmlw"></param>
        /// <returns></returns>
        protected override bool StartThisNode(ref XmlTextWriter xmlw)
        {
            // Opens the element that PopulateThisNode's attributes and PopulateSubNodes' children
            // attach to; CloseThisNode's WriteEndElement must balance it.
            xmlw.WriteStartElement("cFieldsAllUsers");
            return true;
        }

        /// <summary>
        /// overriden from  dmQueryBaseXMLBuilder for closing the current node
        /// </summary>
        /// <param name="xmlw"></param>
        /// <returns></returns>
        protected override bool CloseThisNode(ref XmlTextWriter xmlw)
        {
            // Ends whichever element is open at the time, so every child element written by
            // PopulateSubNodes must already be closed, or this would end the wrong element.
            xmlw.WriteEndElement();
            return true;
        }

        /// <summary>
        /// overriden from  dmQueryBaseXMLBuilder for populating current XML node
        /// </summary>
        /// <param name="xmlw"></param>
        /// <param name="queryStructure"></param>
        /// <returns></returns>
        protected override bool PopulateThisNode(ref XmlTextWriter xmlw, IdmQueryBase queryStructure)
        {
            // The as-cast yields null for any other type, so a mismatched structure makes this
            // step return false rather than throw.
            CommonFields clnStruct = queryStructure as CommonFields;
            if (clnStruct == null)
                return false;

            // Only galaxy is written as such; any other FastRequestSource value is reported as
            // web.
            if (clnStruct.QuerySource == FastRequestSource.galaxy)
                xmlw.WriteAttributeString("querySource", "galaxy");
            else
                xmlw.WriteAttributeString("querySource", "web");

            xmlw.WriteAttributeString( "searchRequestId", clnStruct.QueryId );
            xmlw.WriteAttributeString( "keyWords", clnStruct.KeyWords );

            // Only the three listed values produce searchPrimarySecondary; any other value omits
            // the attribute rather than writing a default.
            switch (clnStruct.SearchDataOn)
            {
                case SearchDataResidingOn.both:
                    xmlw.WriteAttributeString("searchPrimarySecondary", "both");
                    break;
                case SearchDataResidingOn.offline:
                    xmlw.WriteAttributeString("searchPrimarySecondary", "offline");
                    break;
                case SearchDataResidingOn.online:
                    xmlw.WriteAttributeString("searchPrimarySecondary", "online");
                    break;
            }

            // Paging, size-range and sampling values go out through ToString(), as their plain
            // text form.
            xmlw.WriteAttributeString("fromResultOffset", clnStruct.StartOffset.ToString());
            xmlw.WriteAttributeString("pageSize", clnStruct.PageSize.ToString());
            xmlw.WriteAttributeString("sizeRangeMin", clnStruct.MinumumFileSize.ToString());
            xmlw.WriteAttributeString("sizeRangeMax", clnStruct.MaximumFileSize.ToString());
            xmlw.WriteAttributeString("samplingIncrement", clnStruct.SamplingIncrement.ToString());
            
            // The flag is encoded as 1 or 0 rather than True or False; calling ToString() on the
            // string literal returns the same text.
            if (clnStruct.IsRawQuery)
                xmlw.WriteAttributeString("isRawQuery", "1".ToString());
            else
                xmlw.WriteAttributeString("isRawQuery", "0".ToString());

            // Enum names map one-to-one onto sortBy values except url, which is sent as path; an
            // unlisted value writes no sortBy attribute.
            switch (clnStruct.SortByField)
            {
                case SortFields.modifiedTime:
                    xmlw.WriteAttributeString("sortBy", "modifiedTime");
                    break;
                case SortFields.relevance:
                    xmlw.WriteAttributeString("sortBy", "relevance");
                    break;
                case SortFields.size:
                    xmlw.WriteAttributeString("sortBy", "size");
                    break;
                case SortFields.url:
                    xmlw.WriteAttributeString("sortBy", "path");
                    break;
                case SortFields.client:
		            xmlw.WriteAttributeString( "sortBy", "client" );
		            break;
                case SortFields.from:
		            xmlw.WriteAttributeString( "sortBy", "from" );
		            break;
                case SortFields.to:
		            xmlw.WriteAttributeString( "sortBy", "to" );
		            break;
                case SortFields.mailBox:
		            xmlw.WriteAttributeString( "sortBy", "mailBox" );
		            break;
                case SortFields.mimeType:
		            xmlw.WriteAttributeString( "sortBy", "mimeType" );
		            break;
                case SortFields.jobId:
		            xmlw.WriteAttributeString( "sortBy", "jobId" );
		            break;
                case SortFields.jId:
		            xmlw.WriteAttributeString( "sortBy", "jId" );
		            break;
                case SortFields.cijId:
		            xmlw.WriteAttributeString( "sortBy", "cijId" );
		            break;
                case SortFields.appType:
		            xmlw.WriteAttributeString( "sortBy", "appType" );
		            break;
                case SortFields.appId:
		            xmlw.WriteAttributeString( "sortBy", "appId" );
		            break;
                case SortFields.subject:
		            xmlw.WriteAttributeString( "sortBy", "subject" );
		            break;
            }

            /*
             * AllUsers GS_API needs 0 or 1 for these, so exlicitly mapping the
             * enums.
             */
            switch (clnStruct.SortDirection)
            {
                // Any other direction value writes no sortDirection attribute.
                case SortDirection.ascending:
                    xmlw.WriteAttributeString("sortDirection", "0");
                    break;
                case SortDirection.descending:
                    xmlw.WriteAttributeString("sortDirection", "1");
                    break;
            }

            xmlw.WriteAttributeString("userName", clnStruct.UserNameFullyQualified);
            
            // Query types are written in upper case, e.g. Exact_Phrase becomes EXACT_PHRASE; any
            // other value omits queryType.
            switch (clnStruct.Query_Type)
            {
                case QueryType.All:
                    xmlw.WriteAttributeString("queryType", "ALL");
                    break;
                case QueryType.Any:
                    xmlw.WriteAttributeString("queryType", "ANY");
                    break;
                case QueryType.Exact_Phrase:
                    xmlw.WriteAttributeString("queryType", "EXACT_PHRASE");
                    break;
            }

            // Encoded as 1 or 0 in the same way as isRawQuery.
            if(clnStruct.SearchHintIsRequired)
                xmlw.WriteAttributeString("searchHint", "1");
            else
                xmlw.WriteAttributeString("searchHint", "0");

            xmlw.WriteAttributeString("options", clnStruct.Options.ToString());

            string jobIdStr;
            // When SearchJobIdList is non-null, the JobIdList items are joined with ; by
            // CollectionUtils, and SearchJobOption is written as its numeric ushort value rather
            // than its name.
            if (clnStruct.SearchJobIdList != null)
            {
                jobIdStr = CollectionUtils.ConvertItemsToDelimiterSeparatedString<String>(clnStruct.JobIdList, ";", CollectionUtils.StringConvertor);
                xmlw.WriteAttributeString("searchJobId", jobIdStr);
                xmlw.WriteAttributeString("searchJobOption", ((ushort)clnStruct.SearchJobOption).ToString());
            }

            // previousQuery and language are optional: a null or empty string leaves the attribute
            // out instead of writing an empty value.
            if (clnStruct.PreviousQuery != null && clnStruct.PreviousQuery.Length > 0)
            {
                xmlw.WriteAttributeString("previousQuery", clnStruct.PreviousQuery);
            }

            if (clnStruct.QueryLanguage != null && clnStruct.QueryLanguage.Length > 0)
            {
                xmlw.WriteAttributeString("language", clnStruct.QueryLanguage);
            }

            return true;
        }
        
        /// <summary>
        /// overriden from  dmQueryBaseXMLBuilder for populating subnodes XML nodes
        /// </summary>
        /// <param name="xmlw"></param>
        /// <param name="queryStructure"></param>
        /// <returns></returns>
        protected override bool PopulateSubNodes(ref XmlTextWriter xmlw, IdmQueryBase queryStructure)
        {
            // Same guard as in PopulateThisNode: a structure of the wrong type returns false
            // before any child element is written.
            CommonFields clnStruct = queryStructure as CommonFields;
            if ( clnStruct == null )
                return false;

            // Each client id becomes its own empty client element whose val attribute holds the
            // decimal number, e.g. clients {5, 9} give two elements, with val 5 and val 9.
            if (clnStruct.Clients != null && clnStruct.Clients.Length > 0)
            {
                foreach(ulong client in clnStruct.Clients)
                {
                    xmlw.WriteStartElement("client");
                    xmlw.WriteAttributeString("val", client.ToString());
                    xmlw.WriteEndElement();
                }
            }

            // One searchWithinResults element per term, in list order.
            if (clnStruct.SearchWithinResultsList != null && clnStruct.SearchWithinResultsList.Count > 0)
            {
                foreach (string item in clnStruct.SearchWithinResultsList)
                {
                    xmlw.WriteStartElement("searchWithinResults");
                    xmlw.WriteAttributeString("val", item);
                    xmlw.WriteEndElement();
                }
            }
		
            //Set App Types
            SearchAppTypes _SearchAppTypes = clnStruct.GetNode(typeof(SearchAppTypes).ToString()) as SearchAppTypes;
            // The SearchAppTypes child is looked up by its type-name string. When it is missing,
            // the build continues only if CommonFields reports that node as optional; otherwise
            // InvalidOperationException stops it.
            if (_SearchAppTypes == null)
            {
                if (!clnStruct.IsOptionalSubNode(typeof(SearchAppTypes)))
                    throw new System.InvalidOperationException("Node information not right");
            }
            else
            {
                // The child writes its own XML into the same writer, nested inside
                // cFieldsAllUsers. If it fails, false is returned and the filter, iDAs and tag
                // elements are not written.
                if (!_SearchAppTypes.BuildChainedXML(ref xmlw))
                    return false;
            }
            
            //Set Filters
            if (clnStruct.Filters != null && clnStruct.Filters.Length > 0)
            {
                // Filters and iDAs follow the same one-element-per-item pattern as clients.
                foreach (string item in clnStruct.Filters)
                {
                    xmlw.WriteStartElement("filter");
                    xmlw.WriteAttributeString("val", item);
                    xmlw.WriteEndElement();
                }
            }

            //Add IDA add iDAs of the results
            if (clnStruct.iDAs != null && clnStruct.iDAs.Length > 0)
            {
                foreach (ulong item in clnStruct.iDAs)
                {
                    xmlw.WriteStartElement("iDAs");
                    xmlw.WriteAttributeString("val", item.ToString());
                    xmlw.WriteEndElement();
                }
            }

            StringBuilder delimStr;
            string tmpStr;

            // All tags go into a single tags element. Each tag is followed by ;, the last one
            // included, so [a, b] gives val a;b;. The operator enum is written as its integer.
            if (clnStruct.TagList != null && clnStruct.TagList.Count > 0)
            {
                delimStr = new StringBuilder();
                xmlw.WriteStartElement("tags");

                foreach (string tag in clnStruct.TagList)
                {
                    tmpStr = tag;
                    delimStr.Append(tmpStr);
                    delimStr.Append(";");
                }

                xmlw.WriteAttributeString("val", delimStr.ToString());
                xmlw.WriteAttributeString("intraoperator", ((int)clnStruct.TagOperator).ToString());
                xmlw.WriteEndElement();
            }

            // Tag-user pairs use the same trailing-delimiter format in one tagusers element, with
            // their own operator.
            if (clnStruct.TagUserPairList != null && clnStruct.TagUserPairList.Count > 0)
            {
                delimStr = new StringBuilder();
                xmlw.WriteStartElement("tagusers");

                foreach (string tagUser in clnStruct.TagUserPairList)
                {
                    tmpStr = tagUser;
                    delimStr.Append(tmpStr);
                    delimStr.Append(";");
                }

                xmlw.WriteAttributeString("val", delimStr.ToString());
                xmlw.WriteAttributeString("intraoperator", ((int)clnStruct.TagUserPairOperator).ToString());
                xmlw.WriteEndElement();
            }
            
            return true;
        }

    }
}
