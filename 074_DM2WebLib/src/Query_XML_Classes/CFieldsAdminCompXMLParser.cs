/*
 * Reads a cFieldsAdminComp element into a CommonFieldsAdminComp instance. The base parser first
 * checks the name case-insensitively, then GetAttributeValues fills the browse range, relation
 * operators and flags. For a non-empty element, GetSubNodes walks the following nodes until the
 * closing tag, collecting owners, owner groups and domain credentials. It hands any searchClients
 * element to a SearchClients instance to parse. Child elements may come in any order, and unknown
 * ones are skipped.
 */
using System;
using System.Xml;

namespace DM2WebLib.Query_XML_Classes
{
    internal class CFieldsAdminCompXMLParser : dmQueryBaseXMLParser
    {
        protected override bool CheckCorrectNodeType(XmlTextReader xmlr)
        {
            if (!xmlr.Name.Equals("cFieldsAdminComp", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            return true;
        }

        protected override bool GetSubNodes(ref XmlTextReader xmlr, ref object objInstance)
        {
            CommonFieldsAdminComp cfaNode = objInstance as CommonFieldsAdminComp;
            if (cfaNode == null)
            {
                return false;
            }

            // Nodes without a matching name, such as whitespace or closing tags of other elements,
            // pass through the switch with no effect. If the input ends before the closing
            // cFieldsAdminComp tag, the loop exits and the method returns true.
            while (xmlr.Read())
            {
                switch (xmlr.Name)
                {
                    case "cFieldsAdminComp":
                        // A nested start tag with this name makes the parse fail, while the end
                        // tag marks success.
                        if (xmlr.NodeType == XmlNodeType.EndElement)
                        {
                            //end of the node
                            return true;
                        }
                        return false;

                    case "ownerList":
                        // The first attribute is taken whatever its name, and empty values are
                        // skipped. Repeated values are appended again, since List.Add does no
                        // duplicate check. The closing tag of a non-empty ownerList element
                        // carries no attributes, so it adds nothing.
                        if (xmlr.MoveToFirstAttribute())
                        {
                            if (xmlr.Value.Length > 0)
                            {
                                cfaNode.OwnerList.Add(xmlr.Value);
                            }
                        }
                        break;

                    case "ownerGroupList":
                        if (xmlr.MoveToFirstAttribute())
                        {
                            if (xmlr.Value.Length > 0)
                            {
                                cfaNode.OwnerGroupList.Add(xmlr.Value);
                            }
                        }
                        break;

                    case "searchClients":
                        {
                            // SearchClients.ParseXML is given the reader at its current position.
                            // AddQueryStructure accepts SearchClients only once: a second
                            // searchClients element makes the parent's validation throw
                            // ApplicationException, because the type is not a multiple sub-node.
                            SearchClients sc = new SearchClients();
                            if (!sc.ParseXML(ref xmlr))
                            {
                                return false;
                            }
                            cfaNode.AddQueryStructure(sc);
                            break;
                        }

                    case "adCredentialList":
                        {
                            // Values are gathered from every attribute of this one element before
                            // deciding whether to store a credential, so attribute order does not
                            // matter.
                            string adServiceUserName = "";
                            string adServicePassword = "";
                            string adPrimaryServer = "";

                            bool useSecureLDAP = false;
                            while (xmlr.MoveToNextAttribute())
                            {
                                switch (xmlr.Name)
                                {
                                    case "adServiceUserName":
                                        {
                                            adServiceUserName = xmlr.Value;
                                            break;
                                        }
                                    case "adServicePassword":
                                        {
                                            adServicePassword = xmlr.Value;
                                            break;
                                        }
                                    case "adServerName":
                                        {
                                            adPrimaryServer = xmlr.Value;
                                            break;
                                        }
                                    case "flags":
                                        {
                                            // An integer flag turns on secure LDAP only when it is
                                            // above zero, so 0 or -1 leave it false. A non-integer
                                            // goes to bool.Parse, which accepts True or False in
                                            // any case, as the builder writes them, and throws
                                            // FormatException for anything else.
                                            int flagValue = -1;

                                            if (int.TryParse(xmlr.Value, out flagValue))
                                            {
                                                if (flagValue > 0)
                                                {
                                                    useSecureLDAP = true;
                                                }
                                            }
                                            else
                                            {
                                                useSecureLDAP = bool.Parse(xmlr.Value);
                                            }

                                            break;
                                        }
                                }
                            }
                            // An entry missing any of the three strings is dropped without error.
                            // The four-argument InsertDomainCredentials splits the name at the
                            // backslash and throws ApplicationException if there is none. A second
                            // entry for the same lower-cased domain makes the dictionary throw
                            // ArgumentException.
                            if (adServiceUserName.Length > 0 && adServicePassword.Length > 0 && adPrimaryServer.Length > 0)
                            {
                                cfaNode.InsertDomainCredentials( adServiceUserName, adServicePassword, adPrimaryServer,  useSecureLDAP );
                                adServiceUserName = "";
                                adServicePassword = "";
                                adPrimaryServer = "";
                            }
                            break;
                        }
                }
            }
            return true;
        }

        protected override bool GetAttributeValues(ref XmlTextReader xmlr, ref object objInstance)
        {
            CommonFieldsAdminComp cfaNode = objInstance as CommonFieldsAdminComp;
            if (cfaNode == null)
            {
                return false;
            }

            // Attributes are visited in document order, and names not listed here are ignored.
            while (xmlr.MoveToNextAttribute())
            {
                switch (xmlr.Name)
                {
                    case "browseFromTime":
                        {
                            // Empty or non-numeric times leave the property unchanged, which is
                            // DateTime.MinValue on a new instance. Valid values are converted by
                            // Utilities.UnixTimeToDateTime.
                            if (xmlr.Value.Length > 0)
                            {
                                ulong u;
                                if (ulong.TryParse(xmlr.Value, out u))
                                {
                                    cfaNode.BrowseFromTime = Utilities.UnixTimeToDateTime(u);
                                }
                            }
                            break;
                        }
                    case "browseToTime":
                        {
                            if (xmlr.Value.Length > 0)
                            {
                                ulong u;
                                if (ulong.TryParse(xmlr.Value, out u))
                                {
                                    cfaNode.BrowseToTime = Utilities.UnixTimeToDateTime(u);
                                }
                            }
                            break;
                        }
                    case "ownerListIntraOperator":
                        {
                            int i;
                            // Any integer is cast directly to IntraFieldRelationOperator, and a
                            // non-integer keeps the existing operator.
                            if (int.TryParse(xmlr.Value, out i))
                            {
                                cfaNode.OwnerListIntraOperator = (IntraFieldRelationOperator)i;
                            }
                            break;
                        }
                    case "ownerGroupListIntraOperator":
                        {
                            int i;
                            if (int.TryParse(xmlr.Value, out i))
                            {
                                cfaNode.OwnerGroupListIntraOperator = (IntraFieldRelationOperator)i;
                            }
                            break;
                        }
                    case "ownerGroupBreakDown":
                        {
                            // Only the exact strings 1 and 0 are recognised; a value such as true
                            // leaves OwnerGroupBreakdown unchanged. The two search flags below
                            // follow the same rule.
                            if (xmlr.Value.Equals("1", StringComparison.OrdinalIgnoreCase))
                            {
                                cfaNode.OwnerGroupBreakdown = true;
                            }
                            else if (xmlr.Value.Equals("0", StringComparison.OrdinalIgnoreCase))
                            {
                                cfaNode.OwnerGroupBreakdown = false;
                            }
                            break;
                        }
                    case "searchFileOwners":
                        {
                            if (xmlr.Value.Equals("1", StringComparison.OrdinalIgnoreCase))
                            {
                                cfaNode.SearchFileOwners = true;
                            }
                            else if (xmlr.Value.Equals("0", StringComparison.OrdinalIgnoreCase))
                            {
                                cfaNode.SearchFileOwners = false;
                            }
                            break;
                        }
                    case "searchEmailOwners":
                        {
                            if (xmlr.Value.Equals("1", StringComparison.OrdinalIgnoreCase))
                            {
                                cfaNode.SearchEmailOwners = true;
                            }
                            else if (xmlr.Value.Equals("0", StringComparison.OrdinalIgnoreCase))
                            {
                                cfaNode.SearchEmailOwners = false;
                            }
                            break;
                    }
                }
            }

            return true;
        }
    }
}
