/*
 * Reads a files element back into a FilesAdvanced object, matching what FilesAdvancedXMLBuilder
 * writes. GetAttributeValues walks the attributes of the files start tag and fills the folder,
 * file name, operator, date and breakdown fields. GetSubNodes then reads forward through the child
 * fileAccessList and fileAccessGroupList elements until the closing files tag. An empty or
 * unparsable value leaves its target field as it was, so the builder's empty attributes for unset
 * values come back as unchanged fields.
 */
using System;
using System.Xml;

namespace DM2WebLib.Query_XML_Classes
{
    internal class FilesAdvancedXMLParser : dmQueryBaseXMLParser
    {
        #region Protected Methods

        /// <summary>
        /// The reader must be positioned on the element whose name is being checked; the comparison
        /// ignores case.
        /// </summary>
        protected override bool CheckCorrectNodeType(XmlTextReader xmlr)
        {
            if (!xmlr.Name.Equals("files", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            return true;
        }

        protected override bool GetSubNodes(ref XmlTextReader xmlr, ref object objInstance)
        {
            // objInstance has to be a FilesAdvanced; for any other object the method returns false
            // before reading anything.
            FilesAdvanced filesAdvanced = objInstance as FilesAdvanced;

            if (filesAdvanced == null)
            {
                return false;
            }

            // Each Read advances one node. The loop ends only at the closing files tag, at a
            // nested files start tag, or at the end of input.
            while (xmlr.Read())
            {
                switch (xmlr.Name)
                {
                    // An end tag named files finishes the element successfully; a start tag with
                    // that name inside the element is treated as malformed and returns false.
                    case "files":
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
                    // The value is taken from the first attribute whatever its name, which in
                    // builder output is val. An element without attributes, or with an empty
                    // value, adds nothing. After MoveToFirstAttribute the reader sits on the
                    // attribute, and the next Read moves on to the node after the element.
                    case "fileAccessList":
                        {
                            if (xmlr.MoveToFirstAttribute())
                            {
                                if (xmlr.Value.Length > 0)
                                {
                                    filesAdvanced.FQFileAccessList.Add(xmlr.Value);
                                }
                            }
                            break;
                        }
                    // Same rule as for fileAccessList, except that the value goes into
                    // FQFileAccessGroupList.
                    case "fileAccessGroupList":
                        {
                            if (xmlr.MoveToFirstAttribute())
                            {
                                if (xmlr.Value.Length > 0)
                                {
                                    filesAdvanced.FQFileAccessGroupList.Add(xmlr.Value);
                                }
                            }
                            break;
                        }
                    // Whitespace, text and unknown elements are skipped, so the loop keeps
                    // scanning for the closing tag.
                    default:
                        {
                            break;
                        }
                }
            }
            // Reached only when the input runs out before the closing files tag, for example in a
            // truncated document that ends after a fileAccessList element.
            throw new ApplicationException("Error Parsing Query XML; No end tag for Files is present");
        }

        protected override bool GetAttributeValues(ref XmlTextReader xmlr, ref object objInstance)
        {
            FilesAdvanced filesAdvanced = objInstance as FilesAdvanced;

            if (filesAdvanced == null)
            {
                return false;
            }

            // MoveToNextAttribute starts from the element and visits each attribute once. Names
            // are matched case-sensitively by the switch, and unknown names are ignored.
            while (xmlr.MoveToNextAttribute())
            {

                switch (xmlr.Name)
                {
                    // An empty folderPath, which the builder writes for a null path, leaves
                    // FolderPath unchanged.
                    case "folderPath":
                        {
                            if (xmlr.Value.Length > 0)
                            {
                                filesAdvanced.FolderPath = xmlr.Value;
                            }
                            break;
                        }
                    // The operator is stored from its integer form, so "2" becomes operator value
                    // 2. A missing or non-numeric value keeps the current operator.
                    case "folderPathIntraOper":
                        {
                            Int32 n32value;
                            if (Int32.TryParse(xmlr.Value, out n32value))
                            {
                                filesAdvanced.FolderPathIntraOperator = (IntraFieldRelationOperator)n32value;
                            }
                            break;
                        }
                    // Dates arrive as unsigned Unix-time numbers and are converted by
                    // Utilities.UnixTimeToDateTime. An empty attribute, a negative number such as
                    // "-5", or any other text fails the checks and leaves the date unchanged. The
                    // five date cases below follow the same rule.
                    case "modifiedFromDate":
                        {
                            if (xmlr.Value.Length > 0)
                            {
                                UInt64 n64value;
                                if (UInt64.TryParse(xmlr.Value, out n64value))
                                {
                                    filesAdvanced.ModifiedFromDate = Utilities.UnixTimeToDateTime(n64value);
                                }
                            }
                            break;
                        }
                    case "modifiedToDate":
                        {
                            if (xmlr.Value.Length > 0)
                            {
                                UInt64 n64value;
                                if (UInt64.TryParse(xmlr.Value, out n64value))
                                {
                                    filesAdvanced.ModifiedToDate = Utilities.UnixTimeToDateTime(n64value);
                                }
                            }
                            break;
                        }
                    case "createdFromDate":
                        {
                            if (xmlr.Value.Length > 0)
                            {
                                UInt64 n64value;
                                if (UInt64.TryParse(xmlr.Value, out n64value))
                                {
                                    filesAdvanced.CreatedFromDate = Utilities.UnixTimeToDateTime(n64value);
                                }
                            }
                            break;
                        }
                    case "createdToDate":
                        {
                            if (xmlr.Value.Length > 0)
                            {
                                UInt64 n64value;
                                if (UInt64.TryParse(xmlr.Value, out n64value))
                                {
                                    filesAdvanced.CreatedToDate = Utilities.UnixTimeToDateTime(n64value);
                                }
                            }
                            break;
                        }
                    case "accessedFromDate":
                        {
                            if (xmlr.Value.Length > 0)
                            {
                                UInt64 n64value;
                                if (UInt64.TryParse(xmlr.Value, out n64value))
                                {
                                    filesAdvanced.AccessedFromDate = Utilities.UnixTimeToDateTime(n64value);
                                }
                            }
                            break;
                        }
                    case "accessedToDate":
                        {
                            if (xmlr.Value.Length > 0)
                            {
                                UInt64 n64value;
                                if (UInt64.TryParse(xmlr.Value, out n64value))
                                {
                                    filesAdvanced.AccessedToDate = Utilities.UnixTimeToDateTime(n64value);
                                }
                            }
                            break;
                        }
                    case "fileName":
                        {
                            if (xmlr.Value.Length > 0)
                            {
                                filesAdvanced.FileName = xmlr.Value;
                            }
                            break;
                        }
                    case "fileNameIntraOper":
                        {
                            Int32 n32value;
                            if (Int32.TryParse(xmlr.Value, out n32value))
                            {
                                filesAdvanced.FileNameIntraOperator = (IntraFieldRelationOperator)n32value;
                            }
                            break;
                        }
                     // The builder writes the access-list operators only for a non-empty list, so
                     // when they are absent the operators stay as they were.
                     case "fileAccessIntraOperator":
                        {
                            Int32 n32value;
                            if (Int32.TryParse(xmlr.Value, out n32value))
                            {
                                filesAdvanced.FQFileAccessListIntraOperator = (IntraFieldRelationOperator)n32value;
                            }
                            break;
                        }
                case  "fileAccessGroupIntraOperator":
                        {
                            Int32 n32value;
                            if (Int32.TryParse(xmlr.Value, out n32value))
                            {
                                filesAdvanced.FQFileAccessGroupListIntraOperator = (IntraFieldRelationOperator)n32value;
                            }
                            break;
                        }
                // Only "1" and "0" change the flag; any other value leaves
                // FQFileAccessGroupBreakdown as it was.
                case "fileAccessGroupBreakdown":
                        {
                            if (xmlr.Value.Equals("1",StringComparison.OrdinalIgnoreCase))
                                filesAdvanced.FQFileAccessGroupBreakdown = true;
                            else if (xmlr.Value.Equals("0", StringComparison.OrdinalIgnoreCase))
                                filesAdvanced.FQFileAccessGroupBreakdown = false;

                            break;
                        }

                    default:
                        {
                            break;
                        }
                }
            }

            // Returns true even when no attribute was recognized, because unreadable values are
            // skipped rather than failing the parse.
            return true;
        }

        #endregion
    }
}
