/*
 * Serializes a CommonFieldsAdminComp as a cFieldsAdminComp element. Scalar settings become
 * attributes: the browse range as Unix time, the owner and owner-group relation operators as
 * integers when their lists are non-empty, and the boolean flags as 1 or 0. Child elements follow
 * in a fixed order: one adCredentialList per credential entry, then the optional SearchClients
 * subtree written into the same writer, then ownerList and ownerGroupList elements carrying each
 * value in val.
 */
using System;
using System.Xml;
namespace DM2WebLib.Query_XML_Classes
{
    /// <summary>
    /// Builds and XML for CommonFieldsAdminComp
    /// </summary>
    internal class CFieldsAdminCompXMLBuilder : dmQueryBaseXMLBuilder
    {
        protected override bool CheckCorrectNodeType(IdmQueryBase queryStructure)
        {
            if (queryStructure.GetType().ToString() == typeof(CommonFieldsAdminComp).ToString())
                return true;
            return false;
        }

        protected override bool StartThisNode(ref XmlTextWriter xmlw)
        {
            xmlw.WriteStartElement("cFieldsAdminComp");
            return true;
        }

        protected override bool CloseThisNode(ref XmlTextWriter xmlw)
        {
            xmlw.WriteEndElement();
            return true;
        }

        protected override bool PopulateThisNode(ref XmlTextWriter xmlw, IdmQueryBase queryStructure)
        {
            CommonFieldsAdminComp myNode = queryStructure as CommonFieldsAdminComp;
            if (myNode == null)
            {
                return false;
            }

            // Both times are always written, even when they are still DateTime.MinValue from the
            // constructor; the conversion is done by Utilities.DateTimeToUnixTime.
            xmlw.WriteAttributeString("browseFromTime", Utilities.DateTimeToUnixTime(myNode.BrowseFromTime).ToString());
            xmlw.WriteAttributeString("browseToTime", Utilities.DateTimeToUnixTime(myNode.BrowseToTime).ToString());
            // The operator for a list is written only when that list has entries. An empty owner
            // list therefore produces no ownerListIntraOperator attribute, and the parser then
            // keeps its current operator.
            if (myNode.OwnerList != null && myNode.OwnerList.Count > 0)
            {
                xmlw.WriteAttributeString("ownerListIntraOperator", ((int)myNode.OwnerListIntraOperator).ToString());
            }
            if (myNode.OwnerGroupList != null && myNode.OwnerGroupList.Count > 0)
            {
                xmlw.WriteAttributeString("ownerGroupListIntraOperator", ((int)myNode.OwnerGroupListIntraOperator).ToString());

                // ownerGroupBreakDown is tied to the group list: with no groups it is left out
                // entirely rather than written as 0.
                if (myNode.OwnerGroupBreakdown)
                {
                    xmlw.WriteAttributeString("ownerGroupBreakDown", "1");
                }
                else
                {
                    xmlw.WriteAttributeString("ownerGroupBreakDown", "0");
                }
            }
            if (myNode.SearchEmailOwners)
            {
                xmlw.WriteAttributeString("searchEmailOwners", "1");
            }
            else
            {
                xmlw.WriteAttributeString("searchEmailOwners", "0");
            }
            if (myNode.SearchFileOwners)
            {
                xmlw.WriteAttributeString("searchFileOwners", "1");
            }
            else
            {
                xmlw.WriteAttributeString("searchFileOwners", "0");
            }

            return true;
        }

        protected override bool PopulateSubNodes(ref XmlTextWriter xmlw, IdmQueryBase queryStructure)
        {
            CommonFieldsAdminComp myNode = queryStructure as CommonFieldsAdminComp;
            if (myNode == null)
            {
                return false;
            }

            
            // Build XML for the credentials
            foreach ( System.Collections.Generic.KeyValuePair<string,Credentials> c in myNode.CredentialMap)
            {
                xmlw.WriteStartElement("adCredentialList");
                xmlw.WriteAttributeString("adServerName", c.Value._adServerName);
                // The map key is the domain, so the stored account name is rejoined as
                // domain\name. For key corp and name svc this yields corp\svc, which the parser's
                // InsertDomainCredentials splits back at the backslash.
                xmlw.WriteAttributeString("adServiceUserName", c.Key + "\\" +  c.Value._adServiceUserName);
                xmlw.WriteAttributeString("adServicePassword", c.Value._adServicePassword);
                // bool.ToString gives True or False here. The parser's flags handling falls back
                // to bool.Parse when the value is not an integer, so the value round-trips.
                xmlw.WriteAttributeString("flags", c.Value._useSecureLDAP.ToString() );
                xmlw.WriteEndElement();
            }

            // Build XML for search clients
            SearchClients sc = myNode.GetNode(typeof(SearchClients).ToString()) as SearchClients;
            // CommonFieldsAdminComp reports SearchClients as optional, so a missing child is
            // skipped. A node type that did not report it as optional would throw here instead of
            // returning false.
            if (sc == null)
            {
                //there is no search node and that is fine
                if (!myNode.IsOptionalSubNode(typeof(SearchClients)))
                {
                    throw new InvalidOperationException("Node information not right");
                }
            }
            else
            {
                // The child writes its own element through the same writer, nested inside this
                // still-open element. It must therefore be written before this node's
                // CloseThisNode runs.
                if (!sc.BuildChainedXML(ref xmlw))
                {
                    throw new ApplicationException("Unable to build XML for child nodes");
                }
            }

            // Build XML for owners
            if (myNode.OwnerList != null && myNode.OwnerList.Count > 0)
            {
                foreach (string i in myNode.OwnerList)
                {
                    xmlw.WriteStartElement("ownerList");
                    xmlw.WriteAttributeString("val", i);
                    xmlw.WriteEndElement();
                }
            }

            // Build XML for owner groups
            if (myNode.OwnerGroupList != null && myNode.OwnerGroupList.Count > 0)
            {
                foreach (string i in myNode.OwnerGroupList)
                {
                    xmlw.WriteStartElement("ownerGroupList");
                    xmlw.WriteAttributeString("val", i);
                    xmlw.WriteEndElement();
                }
            }
            return true;
        }
    }
}
