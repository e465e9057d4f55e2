using System;
using System.Xml;

namespace DM2WebLib.Result_XML_Classes
{
    // Appspecific format for search
    public class AppTypeSpecificXMLBuilder : dmResultBaseXMLBuilder
    {       
        /// <summary>
        /// child classes which want to check that the type of thier result structure is correct
        /// can reimplement this 
        /// </summary>
        /// <param name="resultStructure"></param>
        /// <returns></returns>
        protected override bool CheckCorrectNodeType(IdmResultSetBase resultStructure)
        {
            // The comparison is on the full type name, so a subclass of AppTypeSpecific is refused
            // and its build returns false.
            if ((resultStructure.GetType().ToString()).Equals(typeof(AppTypeSpecific).ToString()))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// child classes can reimplement this method to do thier own bit.
        /// </summary>
        /// <param name="xmlw"></param>
        /// <returns></returns>
        protected override bool StartThisNode(ref XmlTextWriter xmlw)
        {
            // The parser looks for this element name, ignoring case, so the two must be changed
            // together.
            xmlw.WriteStartElement("appSpecific");
            return true;
        }

        /// <summary>
        /// child chlasses can reimplement this
        /// </summary>
        /// <param name="xmlw"></param>
        /// <returns></returns>
        protected override bool CloseThisNode(ref XmlTextWriter xmlw)
        {
            xmlw.WriteEndElement();
            return true;
        }

        protected override bool PopulateThisNode(ref XmlTextWriter xmlw, IdmResultSetBase resultStructure)
        {
            /* 
             * dmBase has nothing at the moment that needs to be popuated in a structure, but the fucntion is 
             * present in case the need arises in a future version */
            return true;
        }

        /// <summary>
        /// Writes at most one eMail child. A missing eMail is accepted only when the structure
        /// reports it as optional, and otherwise this throws instead of returning false.
        /// </summary>
        protected override bool PopulateSubNodes(ref XmlTextWriter xmlw, IdmResultSetBase resultStructure)
        {
            AppTypeSpecific thisstructure = resultStructure as AppTypeSpecific;
            if (thisstructure == null)
            {
                return false;
            }
            // GetNode is keyed by the full type name string, the same key the parent uses when a
            // node is added.
            EMail thisnode = thisstructure.GetNode(typeof(EMail).ToString()) as EMail;
            // check that the email node is present and valid
            if (thisnode == null)
            {
                if (!thisstructure.IsOptionalSubNode(typeof(EMail)))
                {
                    throw new InvalidOperationException("Node information not right");
                }
            }
            else
            {
                if (!thisnode.BuildChainedXML(ref xmlw))
                {
                    return false;
                }
            }

            return true;
        }
    }

    internal class AppTypeSpecificXMLParser : dmResultBaseXMLParser
    {
        protected override bool CheckCorrectNodeType(XmlTextReader xmlr)
        {
            if (!xmlr.Name.Equals("appSpecific", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads forward until the closing appSpecific tag. Any eMail elements found on the way are
        /// parsed and attached to the parent, and all other nodes are skipped.
        /// </summary>
        protected override bool GetSubNodes(ref XmlTextReader xmlr, ref object objInstance)
        {
            AppTypeSpecific ThisStructure = objInstance as AppTypeSpecific;
            if (ThisStructure == null)
            {
                return false;
            }

            while (xmlr.Read())
            {
                EMail thisNode;
                switch (xmlr.Name)
                {
                    // email nodes
                    case "eMail":
                        // EMail.ParseXML leaves the reader on the eMail end tag, so the next Read
                        // moves on to a sibling.
                        thisNode = new EMail();
                        if (!thisNode.ParseXML(ref xmlr))
                        {
                            throw new ApplicationException("Error paring the Query EMail Node");
                        }
                        if (!ThisStructure.AddResultStructure(thisNode))
                        {
                            throw new ApplicationException("Error adding the Query EMail Node in to the parent");
                        }
                        break;

                    case "appSpecific":
                        // A start tag named appSpecific inside this element counts as malformed
                        // input and throws. Only its end tag ends the loop.
                        if (xmlr.NodeType == XmlNodeType.EndElement)
                        {
                            // we are at the end so return successfully
                            return true;
                        }
                        throw new ApplicationException("Wrong XML Format, No end tag <\\appTypeSpecific> found");

                        
                    default:
                        // Unknown elements, and the end tags of children, fall through here
                        // without being read, so their content is not kept.
                        continue; // ignore applicationSpecific nodes, we will include them in whenever we build XML again
                }
            }

            // Running out of input before the closing tag still counts as success here, although
            // the EMail and Navigator parsers throw in that case.
            return true; // if we are done parsing the xml
        }

        protected override bool GetAttributeValues(ref XmlTextReader xmlr, ref object objInstance)
        {            
            return true; // no data to be extracted, so no problems.
        }       

    }
}
