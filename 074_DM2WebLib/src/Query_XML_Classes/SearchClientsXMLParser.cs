using System;
using System.Xml;
using DM2WebLib.Utils;

namespace DM2WebLib.Query_XML_Classes
{
    /// <summary>
    /// Parser for the SearchClient object
    /// This object overrides all the required abstract funciton from the XML Parser base objects
    /// </summary>
    public class SearchClientsXMLParser : dmQueryBaseXMLParser
    {
        #region Overriden APIs from this objet
        /// <summary>
        /// This object checks that the the object for which the XML passed to this object is correct
        /// </summary>
        /// <param name="xmlr"></param>
        /// <returns></returns>
        protected override bool CheckCorrectNodeType(XmlTextReader xmlr)
        {
            // The name comparison ignores case here, but GetSubNodes switches on exact names, so
            // "searchClients" must use that exact casing there.
            if (xmlr.Name.Equals("searchClients", StringComparison.OrdinalIgnoreCase))
                return true;

            return false;
        }

        /// <summary>
        /// Gets the subnodes under the Object on which this is called. The objInstance is the object of the type SearchClient for this object
        /// This method will check for the type of the child element it reads from the xml and call the corresponding XML Parser
        /// </summary>
        /// <param name="xmlr"></param>
        /// <param name="objInstance"></param>
        /// <returns></returns>
        protected override bool GetSubNodes(ref XmlTextReader xmlr, ref object objInstance)
        {

            SearchClients reference = objInstance as SearchClients;
            if (reference == null)
            {
                return false;
            }

            /// As per the Schema defn, this object will read all the nexted node and send the data to the 
            /// corressponding parser to parse its own xml and will fill in the respective Object 
            while (xmlr.Read())
            {
                // Names are matched exactly. Elements with other names, whitespace, and text nodes
                // fall through to the default case and are skipped.
                switch (xmlr.Name)
                {
                    case "searchClient":
                        {
                            // Each searchClient element gets its own parser, which reads forward
                            // to that element's end tag.
                            SearchClient obj = new SearchClient();
                            if (obj.ParseXML(ref xmlr))
                            {
                                reference.AddQueryStructure(obj);
                            }
                            else
                            {
                                return false;
                            }

                        }
                        break;
                    // The closing searchClients tag ends the loop successfully. A nested opening
                    // searchClients tag fails the parse.
                    case "searchClients":
                        {
                            if (xmlr.NodeType == XmlNodeType.EndElement)
                            {

                                return true;
                            }
                            else
                            {
                                return false;
                            }

                        }
                    default:
                        break;
                }
            }

            // Reaching the end of input without the closing tag still counts as success.
            return true;

        }
        /// <summary>
        /// This method is used to parse out the attributes in the tench for this object. It will read the data using the
        /// XMlTextReader obejct and fill in the corrsponding data in the SearchClients object
        /// </summary>
        /// <param name="xmlr"></param>
        /// <param name="objInstance"></param>
        /// <returns></returns>
        protected override bool GetAttributeValues(ref XmlTextReader xmlr, ref object objInstance)
        {
            SearchClients reference = objInstance as SearchClients;
            if (reference == null)
            {
                return false;
            }
            // The searchClients element has no attributes to read.
            return true;

        }
        #endregion
    }
}
