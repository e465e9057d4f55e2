/*
 * Reads a searchAppTypes element back into a SearchAppTypes object, accepting the attributes
 * SearchAppTypesXMLBuilder writes. GetAttributeValues maps each known attribute to its flag and
 * accepts only the literal values "1" or "0". GetSubNodes reads nothing, since the element carries
 * no children. No attribute maps to All, so a parsed object always has its top-level flags set one
 * by one.
 */
using System;
using System.Xml;

namespace DM2WebLib.Query_XML_Classes
{
    internal class SearchAppTypesXMLParser : dmQueryBaseXMLParser
    {
        #region "Private Methods"

        protected override bool CheckCorrectNodeType(XmlTextReader xmlr)
        {
            // The reader must be on the element being checked; the name match ignores case.
            if (!xmlr.Name.Equals("searchAppTypes", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns without moving the reader, so nothing inside the element is consumed here.
        /// </summary>
        protected override bool GetSubNodes(ref XmlTextReader xmlr, ref object objInstance)
        {
            return true;
        }

        protected override bool GetAttributeValues(ref XmlTextReader xmlr, ref object objInstance)
        {
            // Any instance that is not a SearchAppTypes fails before an attribute is read.
            SearchAppTypes searchAppTypes = objInstance as SearchAppTypes;

            if (searchAppTypes == null)
            {
                return false;
            }

            // Attributes are visited in document order and each is applied at once, so if a later
            // one is invalid, the earlier flags are already set on the object.
            while (xmlr.MoveToNextAttribute())
            {
                switch (xmlr.Name)
                {
                    // A value other than "1" or "0", such as "true" or an empty string, returns
                    // false at once and leaves the remaining attributes unread. Every case below
                    // follows the same rule.
                    case "eMail":
                        {
                            if (xmlr.Value.Equals("1", StringComparison.OrdinalIgnoreCase))
                            {
                                searchAppTypes.EMail = true;
                            }
                            else if (xmlr.Value.Equals("0", StringComparison.OrdinalIgnoreCase))
                            {
                                searchAppTypes.EMail = false;
                            }
                            else
                            {
                                return false;
                            }
                            break;
                        }
                    // file maps to FileSystem, the flag that AllFiles requires.
                    case "file":
                        {
                            if (xmlr.Value.Equals("1", StringComparison.OrdinalIgnoreCase))
                            {
                                searchAppTypes.FileSystem = true;
                            }
                            else if (xmlr.Value.Equals("0", StringComparison.OrdinalIgnoreCase))
                            {
                                searchAppTypes.FileSystem = false;
                            }
                            else
                            {
                                return false;
                            }
                            break;
                        }
                    // Maps to the top-level SharePoint flag, which
                    // SearchAppTypes.ValidatePrivateData counts; the sharepointArchived and
                    // sharepointBackedup cases set sub-flags that the check ignores.
                    case "sharepoint":
                        {
                            if (xmlr.Value.Equals("1", StringComparison.OrdinalIgnoreCase))
                            {
                                searchAppTypes.SharePoint = true;
                            }
                            else if (xmlr.Value.Equals("0", StringComparison.OrdinalIgnoreCase))
                            {
                                searchAppTypes.SharePoint = false;
                            }
                            else
                            {
                                return false;
                            }
                            break;
                        }
                    // lotus sets LotusNotes, which makes AllEMail false.
                    case "lotus":
                        {
                            if (xmlr.Value.Equals("1", StringComparison.OrdinalIgnoreCase))
                            {
                                searchAppTypes.LotusNotes = true;
                            }
                            else if (xmlr.Value.Equals("0", StringComparison.OrdinalIgnoreCase))
                            {
                                searchAppTypes.LotusNotes = false;
                            }
                            else
                            {
                                return false;
                            }
                            break;
                        }
                    // The builder writes sub-flag attributes only when All was false; when they
                    // are absent, the sub-flags keep their current values.
                    case "sharepointArchived":
                        {
                            if (xmlr.Value.Equals("1", StringComparison.OrdinalIgnoreCase))
                            {
                                searchAppTypes.SPArchived = true;
                            }
                            else if (xmlr.Value.Equals("0", StringComparison.OrdinalIgnoreCase))
                            {
                                searchAppTypes.SPArchived = false;
                            }
                            else
                            {
                                return false;
                            }
                            break;
                        }
                    case "sharepointBackedup":
                        {
                            if (xmlr.Value.Equals("1", StringComparison.OrdinalIgnoreCase))
                            {
                                searchAppTypes.SPBackedUp = true;
                            }
                            else if (xmlr.Value.Equals("0", StringComparison.OrdinalIgnoreCase))
                            {
                                searchAppTypes.SPBackedUp = false;
                            }
                            else
                            {
                                return false;
                            }
                            break;
                        }
                    case "filesArchived":
                        {
                            if (xmlr.Value.Equals("1", StringComparison.OrdinalIgnoreCase))
                            {
                                searchAppTypes.FileArchived = true;
                            }
                            else if (xmlr.Value.Equals("0", StringComparison.OrdinalIgnoreCase))
                            {
                                searchAppTypes.FileArchived = false;
                            }
                            else
                            {
                                return false;
                            }
                            break;
                        }
                    case "filesBackedup":
                        {
                            if (xmlr.Value.Equals("1", StringComparison.OrdinalIgnoreCase))
                            {
                                searchAppTypes.FilesBackedUp = true;
                            }
                            else if (xmlr.Value.Equals("0", StringComparison.OrdinalIgnoreCase))
                            {
                                searchAppTypes.FilesBackedUp = false;
                            }
                            else
                            {
                                return false;
                            }
                            break;
                        }
                    // The three eMail sub-flags are the ones AllEMail checks, so setting any of
                    // them makes AllEMail false.
                    case "eMailBackedup":
                        {
                            if (xmlr.Value.Equals("1", StringComparison.OrdinalIgnoreCase))
                            {
                                searchAppTypes.ExEMailBackedup = true;
                            }
                            else if (xmlr.Value.Equals("0", StringComparison.OrdinalIgnoreCase))
                            {
                                searchAppTypes.ExEMailBackedup = false;
                            }
                            else
                            {
                                return false;
                            }
                            break;
                        }
                    case "eMailArchived":
                        {
                            if (xmlr.Value.Equals("1", StringComparison.OrdinalIgnoreCase))
                            {
                                searchAppTypes.ExEMailArchived = true;
                            }
                            else if (xmlr.Value.Equals("0", StringComparison.OrdinalIgnoreCase))
                            {
                                searchAppTypes.ExEMailArchived = false;
                            }
                            else
                            {
                                return false;
                            }
                            break;
                        }
                    case "eMailJournaled":
                        {
                            if (xmlr.Value.Equals("1", StringComparison.OrdinalIgnoreCase))
                            {
                                searchAppTypes.ExEMailJournaled = true;
                            }
                            else if (xmlr.Value.Equals("0", StringComparison.OrdinalIgnoreCase))
                            {
                                searchAppTypes.ExEMailJournaled = false;
                            }
                            else
                            {
                                return false;
                            }
                            break;
                        }

                    // Unknown attribute names are ignored rather than rejected.
                    default:
                        {
                            break;
                        }
                }
            }

            // True means every recognized attribute held "1" or "0"; it does not mean any flag is
            // set, which ValidatePrivateData decides.
            return true;
        }
        #endregion
    }
}
