using System;
using System.Xml;
using DM2WebLib.Utils;

namespace DM2WebLib.Query_XML_Classes
{
    /// <summary>
    /// Parser for the client object
    /// This object overrides all the required abstract funciton from the XML Parser base objects
    /// </summary>
    public class SearchClientXMLParser : dmQueryBaseXMLParser
    {
        #region Overriden APIs from this objet
        /// <summary>
        /// This object checks that the the object for which the XML passed to this object is correct
        /// </summary>
        /// <param name="xmlr"></param>
        /// <returns></returns>
        protected override bool CheckCorrectNodeType(XmlTextReader xmlr)
        {
            // The case-insensitive match here differs from the exact-name switch in GetSubNodes.
            if (xmlr.Name.Equals("searchClient", StringComparison.OrdinalIgnoreCase))
                return true;

            return false;
        }

        /// <summary>
        /// Gets the subnodes under the Object on which this is called. The objInstance is the object of the type client for this object
        /// This method will check for the type of the child element it reads from the xml and call the corresponding XML Parser
        /// </summary>
        /// <param name="xmlr"></param>
        /// <param name="objInstance"></param>
        /// <returns></returns>
        protected override bool GetSubNodes(ref XmlTextReader xmlr, ref object objInstance)
        {

            SearchClient reference = objInstance as SearchClient;
            if (reference == null)
            {
                return false;
            }

            /// As per the Schema defn, this object will read all the nexted node and send the data to the 
            /// corressponding parser to parse its own xml and will fill in the respective Object 
            while (xmlr.Read())
            {
                switch (xmlr.Name)
                {
                    // The child element named "appTypes" is parsed into an AppTypeAdmin.
                    case "appTypes":
                        {
                            AppTypeAdmin obj = new AppTypeAdmin();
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
                    // Only the end tag finishes the element. A nested start tag with the same name
                    // fails the parse.
                    case "searchClient":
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

            // Running out of input before the end tag still returns success.
            return true;

        }
        /// <summary>
        /// This method is used to parse out the attributes in the tench for this object. It will read the data using the
        /// XMlTextReader obejct and fill in the corrsponding data in the SearchClient object
        /// </summary>
        /// <param name="xmlr"></param>
        /// <param name="objInstance"></param>
        /// <returns></returns>
        protected override bool GetAttributeValues(ref XmlTextReader xmlr, ref object objInstance)
        {
            SearchClient reference = objInstance as SearchClient;
            if (reference == null)
            {
                return false;
            }

            // Unknown attributes are ignored.
            while (xmlr.MoveToNextAttribute())
            {
                switch (xmlr.Name)
                {
                    case "id":
                        uint clientId = 0;
                        // A missing, negative, non-numeric, or over-range id leaves ClientId
                        // unchanged; for example, "-1" and "4294967296" are both ignored.
                        if(UInt32.TryParse(xmlr.Value,out clientId))
                            reference.ClientId = clientId ;
                        break;
                }
            }
            return true;

        }
        #endregion
    }
}
