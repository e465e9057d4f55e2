/*
 * Writes a Navigator as a navigator element and reads one back. The builder puts the display name,
 * units and branch id on the element as attributes, then writes one bucket child for each
 * dictionary entry with its name and count. The parser mirrors this: it reads the same three
 * attributes into the Navigator, then walks the following nodes and inserts each bucket that
 * carries a numeric count, stopping at the closing navigator tag.
 */
namespace DM2WebLib.Result_XML_Classes
{
    using System;
    using System.Collections.Generic;
    using System.Xml;
  
    #region NavigatorXMLBuilder

    public class NavigatorXMLBuilder : dmResultBaseXMLBuilder
    {
        protected override bool CheckCorrectNodeType(IdmResultSetBase resultStructure)
        {
            // Compares full type names, so a subclass of Navigator is not accepted.
            if ((resultStructure.GetType().ToString()).Equals(typeof(Navigator).ToString()))
            {
                return true;
            }
            return false;
        }

        protected override bool StartThisNode(ref XmlTextWriter xmlw)
        {
            xmlw.WriteStartElement("navigator");
            return true;
        }

        protected override bool CloseThisNode(ref XmlTextWriter xmlw)
        {
            xmlw.WriteEndElement();
            return true;
        }

        protected override bool PopulateThisNode(ref XmlTextWriter xmlw, IdmResultSetBase resultStructure)
        {
            Navigator thisStructure = resultStructure as Navigator;
            if (thisStructure == null)
            {
                return false;
            }

            xmlw.WriteAttributeString("navDisplayName", thisStructure.DisplayName);
            xmlw.WriteAttributeString("displayUnits", thisStructure.DisplayUnits);
            xmlw.WriteAttributeString("navigationBranchId", thisStructure.NavigationBranchId);

            return true;
        }

        protected override bool PopulateSubNodes(ref XmlTextWriter xmlw, IdmResultSetBase resultStructure)
        {
            Navigator thisStructure = resultStructure as Navigator;
            if (thisStructure == null)
            {
                return false;
            }

            if ((thisStructure.Buckets != null) && (thisStructure.Buckets.Count > 0))
            {
                // The keys are copied to an array first and each is then looked up. Because the
                // names come from the same dictionary, the lookup finds every one, so each bucket
                // element gets both attributes.
                string[] bucketNames = new string[thisStructure.Buckets.Keys.Count];
                thisStructure.Buckets.Keys.CopyTo(bucketNames, 0);

                // Bucket elements follow the dictionary's enumeration order.
                foreach (string currentBucketName in bucketNames)
                {
                    xmlw.WriteStartElement("bucket");
                    UInt64 thisValue;
                    if (thisStructure.Buckets.TryGetValue(currentBucketName, out thisValue))
                    {
                        xmlw.WriteAttributeString("bucketName", currentBucketName);
                        // The count is written with UInt64.ToString, the form that UInt64.TryParse
                        // reads back in the parser.
                        xmlw.WriteAttributeString("numberOfEntries", thisValue.ToString());

                    }
                    xmlw.WriteEndElement();
                }
            }
            return true;
        }
    }
    #endregion

    #region NaviagatorXMLParser
    public class NavigatorXMLParser : dmResultBaseXMLParser
    {
        protected override bool CheckCorrectNodeType(XmlTextReader xmlr)
        {
            if (!xmlr.Name.Equals("navigator", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            return true;
        }


        protected override bool GetSubNodes(ref XmlTextReader xmlr, ref object objInstance)
        {
            Navigator ThisStructure = objInstance as Navigator;
            if (ThisStructure == null)
            {
                return false;
            }

            while (xmlr.Read())
            {
                // Reset on each node read, so values from one bucket never carry into the next.
                string bucketName = "";
                UInt64 numEntries = 0;
                // Stays true unless numberOfEntries parses, so a bucket without a valid count is
                // skipped rather than inserted.
                bool errorInParsing = true;
                
                switch (xmlr.Name)
                {
                    // This case also matches a closing bucket tag. That node has no attributes, so
                    // errorInParsing stays true and nothing is inserted.
                    case "bucket":
                        while (xmlr.MoveToNextAttribute())
                        {
                            switch (xmlr.Name)
                            {
                                case "bucketName":
                                    bucketName = xmlr.Value;
                                    break;
                                case "numberOfEntries":
                                    if (UInt64.TryParse(xmlr.Value, out numEntries))
                                    {
                                        errorInParsing = false;
                                    }
                                    break;
                            }
                        }
                        // dont do this if we did not sucessfully parse the value
                        if (!errorInParsing)
                        {
                            // An empty or missing bucketName makes the insert return false, which
                            // throws; for example, bucketName="" with numberOfEntries="3" ends
                            // parsing with an ApplicationException. A repeated name throws from
                            // Dictionary.Add.
                            if (!ThisStructure.InsertNavigationElement(bucketName,numEntries))
                            {
                                throw new ApplicationException(string.Format("Error inserting navigation bucket [{0}] into navigator [{1}]", bucketName, ThisStructure.DisplayName));
                            }
                        }
                        break;

                    case "navigator":
                        // Only the closing tag ends the loop; a nested navigator start tag is
                        // treated as malformed.
                        if (xmlr.NodeType == XmlNodeType.EndElement)
                        {
                            return true;
                        }
                        throw new ApplicationException("Wrong XML Format, No end tag <\\navigator> found");

                    default:
                        continue;
                }
            }

            // Reached when the reader runs out of input before the closing navigator tag.
            throw new ApplicationException("Error Parsing Query XML; No end tag for navigator is present");
        }

        protected override bool GetAttributeValues(ref XmlTextReader xmlr, ref object objInstance)
        {
            Navigator ThisStructure = objInstance as Navigator;
            if (ThisStructure == null)
            {
                return false;
            }

            // Unknown attributes are ignored, and any of the three that are absent leave their
            // properties unchanged.
            while (xmlr.MoveToNextAttribute())
            {
                switch (xmlr.Name)
                {
                    case "navDisplayName":
                        ThisStructure.DisplayName = xmlr.Value;
                        break;

                    case "displayUnits":
                        ThisStructure.DisplayUnits = xmlr.Value;
                        break;

                    case "navigationBranchId":
                        ThisStructure.NavigationBranchId = xmlr.Value;
                        break;

                    default:
                        break;
                }
            }
            return true;
        }
    }
    #endregion
}
