/*
 * Serializes a FilesAdvanced query object into a files element. PopulateThisNode writes the scalar
 * filters as attributes, and PopulateSubNodes writes each access entry and each access-group entry
 * as its own child element. When the node is populated, an unset folderPath, fileName or date is
 * written as an empty attribute rather than left out. The operator and breakdown attributes appear
 * only when their value or list is present. XmlTextWriter accepts attributes only while the start
 * tag is still open, so PopulateThisNode has to run after StartThisNode and before
 * PopulateSubNodes writes any child element.
 */
using System;
using System.Xml;

namespace DM2WebLib.Query_XML_Classes
{
    internal class FilesAdvancedXMLBuilder : dmQueryBaseXMLBuilder
    {
        #region Protected Methods

        /// <summary>
        /// Compares full type names, so only an exact FilesAdvanced passes; a subclass of
        /// FilesAdvanced has a different name and is rejected.
        /// </summary>
        protected override bool CheckCorrectNodeType(IdmQueryBase queryStructure)
        {
            if (queryStructure.GetType().ToString() == typeof(FilesAdvanced).ToString())
            {
                return true;
            }
            return false;
        }

        protected override bool StartThisNode(ref XmlTextWriter xmlw)
        {
            xmlw.WriteStartElement("files");
            return true;
        }

        /// <summary>
        /// Closes the files element opened by StartThisNode, so the child elements from
        /// PopulateSubNodes have to be written before this call.
        /// </summary>
        protected override bool CloseThisNode(ref XmlTextWriter xmlw)
        {
            xmlw.WriteEndElement();
            return true;
        }

        protected override bool PopulateThisNode(ref XmlTextWriter xmlw, IdmQueryBase queryStructure)
        {
            // Any structure that is not a FilesAdvanced makes the cast null, and the method
            // reports failure without writing anything.
            FilesAdvanced filesAdvanced = queryStructure as FilesAdvanced;
            if (filesAdvanced == null)
            {
                return false;
            }

            // A non-null FolderPath, even an empty one, writes the path and its operator as an
            // integer; for example, an operator whose value is 2 becomes "2". A null path writes
            // an empty folderPath and no operator attribute.
            if (filesAdvanced.FolderPath != null)
            {
                xmlw.WriteAttributeString("folderPath", filesAdvanced.FolderPath);
                xmlw.WriteAttributeString("folderPathIntraOper", ((int)filesAdvanced.FolderPathIntraOperator).ToString());
            }
            else
            {
                xmlw.WriteAttributeString("folderPath", "");
            }

            // The operator is written only together with a real file name, and is taken from
            // the object.
            if (!string.IsNullOrEmpty(filesAdvanced.FileName))
            {
                xmlw.WriteAttributeString("fileName", filesAdvanced.FileName);
                xmlw.WriteAttributeString("fileNameIntraOper", ((int)filesAdvanced.FileNameIntraOperator).ToString());
            }
            else
            {
                xmlw.WriteAttributeString("fileName", "");
            }

            // DateTime.MinValue marks an unset bound and is written as an empty attribute. Any
            // other date is written as the Unix-time number from Utilities.DateTimeToUnixTime. The
            // same rule repeats for each of the six from/to bounds.
            if (filesAdvanced.ModifiedFromDate != DateTime.MinValue)
            {
                xmlw.WriteAttributeString("modifiedFromDate", Utilities.DateTimeToUnixTime(filesAdvanced.ModifiedFromDate).ToString());
            }
            else
            {
                xmlw.WriteAttributeString("modifiedFromDate", "");
            }
            if (filesAdvanced.ModifiedToDate != DateTime.MinValue)
            {
                xmlw.WriteAttributeString("modifiedToDate", Utilities.DateTimeToUnixTime(filesAdvanced.ModifiedToDate).ToString());
            }
            else
            {
                xmlw.WriteAttributeString("modifiedToDate", "");
            }
            if (filesAdvanced.CreatedFromDate != DateTime.MinValue)
            {
                xmlw.WriteAttributeString("createdFromDate", Utilities.DateTimeToUnixTime(filesAdvanced.CreatedFromDate).ToString());
            }
            else
            {
                xmlw.WriteAttributeString("createdFromDate", "");
            }
            if (filesAdvanced.CreatedToDate != DateTime.MinValue)
            {
                xmlw.WriteAttributeString("createdToDate", Utilities.DateTimeToUnixTime(filesAdvanced.CreatedToDate).ToString());
            }
            else
            {
                xmlw.WriteAttributeString("createdToDate", "");
            }
            if (filesAdvanced.AccessedFromDate != DateTime.MinValue)
            {
                xmlw.WriteAttributeString("accessedFromDate", Utilities.DateTimeToUnixTime(filesAdvanced.AccessedFromDate).ToString());
            }
            else
            {
                xmlw.WriteAttributeString("accessedFromDate", "");
            }
            if (filesAdvanced.AccessedToDate != DateTime.MinValue)
            {
                xmlw.WriteAttributeString("accessedToDate", Utilities.DateTimeToUnixTime(filesAdvanced.AccessedToDate).ToString());
            }
            else
            {
                xmlw.WriteAttributeString("accessedToDate", "");
            }


            // The list operator is written only when there is at least one access entry; the
            // entries themselves are written later as fileAccessList child elements by
            // PopulateSubNodes.
            if (filesAdvanced.FQFileAccessList != null && filesAdvanced.FQFileAccessList.Count > 0)
            {
                    xmlw.WriteAttributeString("fileAccessIntraOperator",((int)filesAdvanced.FQFileAccessListIntraOperator).ToString());

            }


        // For a non-empty group list, the operator and the breakdown flag ("1" or "0") are
        // written. With a null or empty list neither attribute appears, and FilesAdvancedXMLParser
        // then leaves both fields at their existing values.
        if (filesAdvanced.FQFileAccessGroupList != null && filesAdvanced.FQFileAccessGroupList.Count > 0)
        {
            xmlw.WriteAttributeString("fileAccessGroupIntraOperator", ((int)filesAdvanced.FQFileAccessGroupListIntraOperator).ToString());
            if (filesAdvanced.FQFileAccessGroupBreakdown)
                xmlw.WriteAttributeString("fileAccessGroupBreakdown", "1");
            else
                xmlw.WriteAttributeString("fileAccessGroupBreakdown", "0");
        }
            return true;
        }

        /// <summary>
        /// Each entry becomes a separate empty element that carries its value in val; for example,
        /// the list {"a","b"} gives two fileAccessList elements, with val="a" and val="b". All
        /// access entries are written before any group entry.
        /// </summary>
        protected override bool PopulateSubNodes(ref XmlTextWriter xmlw, IdmQueryBase queryStructure)
        {
            FilesAdvanced filesAdvanced = queryStructure as FilesAdvanced;
            if (filesAdvanced == null)
            {
                return false;
            }


            if (filesAdvanced.FQFileAccessList != null && filesAdvanced.FQFileAccessList.Count > 0)
            {
                foreach (string faLIst in filesAdvanced.FQFileAccessList)
                {
                    xmlw.WriteStartElement("fileAccessList");
                    xmlw.WriteAttributeString("val", faLIst);
                    xmlw.WriteEndElement();
                }
            }

            if (filesAdvanced.FQFileAccessGroupList != null && filesAdvanced.FQFileAccessGroupList.Count > 0)
            {
                foreach (string faGroupList in filesAdvanced.FQFileAccessGroupList)
                {
                    xmlw.WriteStartElement("fileAccessGroupList");
                    xmlw.WriteAttributeString("val", faGroupList);
                    xmlw.WriteEndElement();
                }
            }

            return true;
        }

        

        #endregion
    }
}
