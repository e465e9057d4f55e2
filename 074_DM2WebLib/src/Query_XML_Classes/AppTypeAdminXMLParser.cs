/*
 * Reads an appTypes element back into an AppTypeAdmin. The base parser checks the element name
 * case-insensitively and takes the id attribute into AppTypeID. Unless the element is empty, it
 * then walks the following nodes, adding each subclient value through InsertSubclient until the
 * closing appTypes tag.
 */
using System;
using System.Xml;

namespace DM2WebLib.Query_XML_Classes
{
    public class AppTypeAdminXMLParser : dmQueryBaseXMLParser
    {
        protected override bool CheckCorrectNodeType(XmlTextReader xmlr)
        {
            if (!xmlr.Name.Equals("appTypes", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            return true;
        }

        protected override bool GetSubNodes(ref XmlTextReader xmlr, ref object objInstance)
        {
            AppTypeAdmin appTypeAdminNode = objInstance as AppTypeAdmin;
            if (appTypeAdminNode == null)
            {
                return false;
            }

            // Whitespace, text and unknown elements fall to the default branch and are skipped. If
            // the input ends without a closing appTypes tag, the loop exits and the method still
            // reports success.
            while (xmlr.Read())
            {
                switch (xmlr.Name)
                {
                    case "subclient":
                        {
                            // Only the first attribute is read, whatever its name. The end tag of
                            // a non-empty subclient element has no attributes, so it adds nothing.
                            // A value that is not an unsigned integer is dropped, and repeated ids
                            // are left to InsertSubclient to handle.
                            if (xmlr.MoveToFirstAttribute())
                            {
                                uint i;
                                if (uint.TryParse(xmlr.Value, out i))
                                {
                                    appTypeAdminNode.InsertSubclient(i);
                                }
                            }
                            break;
                        }
                    case "appTypes":
                        {
                            // A nested start tag named appTypes aborts parsing with false; only
                            // the end tag ends this structure.
                            if (xmlr.NodeType == XmlNodeType.EndElement)
                            {
                                //end of this structure
                                return true;
                            }
                            return false;
                        }
                    default:
                        {
                            break;
                        }
                }
            }
            return true;
        }

        protected override bool GetAttributeValues(ref XmlTextReader xmlr, ref object objInstance)
        {
            AppTypeAdmin appTypeAdminNode = objInstance as AppTypeAdmin;
            if (appTypeAdminNode == null)
            {
                return false;
            }

            while (xmlr.MoveToNextAttribute())
            {
                switch (xmlr.Name)
                {
                    case "id":
                        {
                            uint i;
                            // An id that does not parse as a uint leaves AppTypeID at its previous
                            // value, which is 0 for a new instance.
                            if (uint.TryParse(xmlr.Value, out i))
                            {
                                appTypeAdminNode.AppTypeID = i;
                            }
                            break;
                        }
                }
            }
            return true;
        }
    }
}
