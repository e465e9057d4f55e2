/*
 * Parses a search response element into a ResultSet as one subclass of the shared result parser,
 * whose hooks check the element name, read attributes and read child nodes. GetSubNodes reads
 * forward through the stream. It hands each processing-info or result-items child to a new
 * object's own ParseXML and adds the result to the set, stopping at the response's end tag. A
 * child that fails makes the whole parse return false. A nested start tag of the same name, or a
 * stream that ends first, throws instead.
 */
using System;
using System.Xml;


namespace DM2WebLib.Result_XML_Classes
{
    internal class ResultSetXMLParser : dmResultBaseXMLParser
    {
        protected override bool CheckCorrectNodeType(XmlTextReader xmlr)
        {
            // The root name is matched case-insensitively here, while the names in GetSubNodes'
            // switch are matched case-sensitively.
            if (!xmlr.Name.Equals("DM2ContentIndexing_SearchResponse", StringComparison.OrdinalIgnoreCase))
                return false;
            return true;
        }
        protected override bool GetSubNodes(ref XmlTextReader xmlr, ref object objInstance)
        {
            ResultSet objTemp = objInstance as ResultSet;
            // The instance must already be a ResultSet; any other object returns false before the
            // reader moves.
            if (objTemp == null)
                return false;

            while (xmlr.Read())
            {
                switch (xmlr.Name)
                {
                    case "proccessingInfo":
                        ProccessingInformation procInfo = new ProccessingInformation();
                        // Child parsers take the reader by ref, so when they return, the loop
                        // continues from wherever the child left the reader.
                        if (procInfo.ParseXML(ref xmlr))
                            objTemp.AddResultStructure(procInfo);
                        else
                            return false;
                        break;
                    case "resultItems":
                        ResultItems resultItems = new ResultItems();
                        if (resultItems.ParseXML(ref xmlr))
                        {
                            objTemp.AddResultStructure(resultItems);
                        }
                        else {
                            return false;
                        }
                        break;
                    // Switching on Name alone also matches a start tag, so only the end tag ends
                    // the parse with success.
                    case "DM2ContentIndexing_SearchResponse":
                        if (xmlr.NodeType == XmlNodeType.EndElement)
                            return true;
                        else
                            throw (new ApplicationException("Wrong XML Format, No end tag <\\DM2ContentIndexing_SearchResponse> found"));
                }
            }
            // Reached only when the reader runs out of nodes before the closing response tag.
            throw (new ApplicationException("Error Parsing Query XML; No end tag for DM2ContentIndexing_SearchResponse is present"));
        }
        protected override bool GetAttributeValues(ref XmlTextReader xmlr, ref object objInstance)
        {
            //Nothing To be Done Here
            return true;
        }
    }
}
