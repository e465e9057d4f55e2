/*
 * Writes an EMailsAdvanced query as one eMail XML element, using the same open, attribute,
 * child-element and close sequence as CommonFieldsXMLBuilder. The subject, to, cc, bcc, from and
 * folderPath attributes are written every time, with an empty string standing in for null. Each
 * operator attribute is written only alongside a non-null field. Dates are sent as Unix time
 * numbers, and an unset date as an empty attribute. SMTP addresses and recipients become repeated
 * child elements, and EMailsAdvancedXMLParser reads this layout back.
 */
using System;
using System.Xml;

namespace DM2WebLib.Query_XML_Classes
{

    /// <summary>
    /// Implements <see cref="DM2WebLib.Query_XML_Classes.IXMLBuilder"/> interface for the <see cref="DM2WebLib.Query_XML_Classes.EMailsAdvanced"/> structure.
    /// </summary>
    internal class EMailsAdvancedXMLBuilder : dmQueryBaseXMLBuilder
    {

        /// <summary>
        /// overriden from  dmQueryBaseXMLBuilder for verification of structure type
        /// </summary>
        /// <param name="queryStructure"></param>
        /// <returns></returns>
        protected override bool CheckCorrectNodeType(IdmQueryBase queryStructure)
        {
            /// check to verify that the query structure being passed is the one that is desired.
            if (queryStructure.GetType().ToString() == typeof(EMailsAdvanced).ToString())
                return true;
            else
                return false;
        }


        /// <summary>
        /// overriden from  dmQueryBaseXMLBuilder for starting of XML node
        /// </summary>
        /// <param name="xmlw"></param>
        /// <returns></returns>
        protected override bool StartThisNode(ref XmlTextWriter xmlw)
        {
            // EMailsAdvancedXMLParser recognises the element by this name and stops reading
            // children at its end tag.
            xmlw.WriteStartElement("eMail");
            return true;
        }

        /// <summary>
        /// overriden from  dmQueryBaseXMLBuilder for closing the current node
        /// </summary>
        /// <param name="xmlw"></param>
        /// <returns></returns>
        protected override bool CloseThisNode(ref XmlTextWriter xmlw)
        {
            // Must come after PopulateSubNodes has closed its own child elements, so that the end
            // tag matches eMail.
            xmlw.WriteEndElement();
            return true;
        }

        /// <summary>
        /// overriden from  dmQueryBaseXMLBuilder for populating current XML node
        /// </summary>
        /// <param name="xmlw"></param>
        /// <param name="queryStructure"></param>
        /// <returns></returns>
        protected override bool PopulateThisNode(ref XmlTextWriter xmlw, IdmQueryBase queryStructure)
        {
            // A structure of any other type yields null and makes this step return false.
            EMailsAdvanced emailStruct = queryStructure as EMailsAdvanced;
            if (emailStruct == null)
                return false;

            //Add Subject
            if (emailStruct.Subject != null)
            {
                // The operator goes out as its underlying integer, which the parser casts back to
                // the enum. A null subject gets an empty attribute and no operator attribute.
                xmlw.WriteAttributeString("subject", emailStruct.Subject);
                xmlw.WriteAttributeString("subjectIntraOper", ((int)emailStruct.SubjectIntraOperator).ToString());

            }
            else xmlw.WriteAttributeString("subject", "");

        
            //Add To
            if (emailStruct.To != null)
            {
                xmlw.WriteAttributeString("to", emailStruct.To);
                xmlw.WriteAttributeString("toIntraOper", ((int)emailStruct.ToIntraOperator).ToString());

            }
            else xmlw.WriteAttributeString("to", "");

            //Add CC
            if (emailStruct.CC != null)
            {
                xmlw.WriteAttributeString("cc", emailStruct.CC);
                xmlw.WriteAttributeString("ccIntraOper", ((int)emailStruct.CCIntraOperator).ToString());
            }
            else xmlw.WriteAttributeString("cc", "");

            //Add BCC
            if (emailStruct.BCC != null)
            {
                xmlw.WriteAttributeString("bcc", emailStruct.BCC);
                xmlw.WriteAttributeString("bccIntraOper", ((int)emailStruct.BCCIntraOperator).ToString());
            }
            else xmlw.WriteAttributeString("bcc", "");

            //Add From
            if (emailStruct.From != null)
            {
                xmlw.WriteAttributeString("from", emailStruct.From);
                xmlw.WriteAttributeString("fromIntraOper", ((int)emailStruct.FromIntraOperator).ToString());
            }
            else xmlw.WriteAttributeString("from", "");

            //Add FolerPath
            if (emailStruct.FolderPath != null)
            {
                xmlw.WriteAttributeString("folderPath", emailStruct.FolderPath);
                xmlw.WriteAttributeString("folderPathIntraOper", ((int)emailStruct.FolderPathIntraOperator).ToString());
            }
            else xmlw.WriteAttributeString("folderPath", "");

            //Add the date From and date To
            if (emailStruct.ReceiveFromDate != DateTime.MinValue)
            {
                // DateTime.MinValue is the unset marker the EMailsAdvanced constructor assigns. A
                // set date is converted to Unix time and cast to ulong, matching the UInt64 parse
                // in the parser; an unset date goes out as an empty attribute, which the parser
                // skips.
                ulong receiveFromDateUL = (ulong)Utilities.DateTimeToUnixTime(emailStruct.ReceiveFromDate);
                xmlw.WriteAttributeString("receiveFromDate", receiveFromDateUL.ToString());
            }
            else xmlw.WriteAttributeString("receiveFromDate", "");

            // Handled the same way as the receive-from date.
            if (emailStruct.ReceiveToDate != DateTime.MinValue)
            {
                ulong receiveToDateUL = (ulong)Utilities.DateTimeToUnixTime(emailStruct.ReceiveToDate);
                xmlw.WriteAttributeString("receiveToDate", receiveToDateUL.ToString());
            }
            else xmlw.WriteAttributeString("receiveToDate", "");

            // The list operators accompany the child elements written by PopulateSubNodes, so they
            // are emitted under the same non-empty checks.
            if (emailStruct.RecipientList != null && emailStruct.RecipientList.Count > 0)
            {
                xmlw.WriteAttributeString("recipientListIntraOper", ((int)emailStruct.RecipientListIntraOperator).ToString());
            }

            if (emailStruct.SmtpAddresses != null && emailStruct.SmtpAddresses.Count > 0)
            {
                xmlw.WriteAttributeString("smtpAddressesIntraOper", ((int)emailStruct.SmtpAddressesIntraOperator).ToString());
            }

            // Unlike the other text fields, a null or empty attachment name writes neither
            // attribute.
            if (emailStruct.AttachmentName != null && emailStruct.AttachmentName.Length > 0)
            {
                xmlw.WriteAttributeString("attachmentName", emailStruct.AttachmentName);
                xmlw.WriteAttributeString("attachmentNameIntraOper", ((int)emailStruct.AttachmentNameIntraOperator).ToString());
            }
            return true;
        }
        /// <summary>
        /// overriden from  dmQueryBaseXMLBuilder for populating subnodes XML nodes
        /// </summary>
        /// <param name="xmlw"></param>
        /// <param name="queryStructure"></param>
        /// <returns></returns>
        protected override bool PopulateSubNodes(ref XmlTextWriter xmlw, IdmQueryBase queryStructure)
        {
            // A structure of the wrong type returns false before any child element is written.
            EMailsAdvanced emailStruct = queryStructure as EMailsAdvanced;
            if (emailStruct == null)
                return false;
            
            //Add an smptAddress
            if (emailStruct.SmtpAddresses != null && emailStruct.SmtpAddresses.Count > 0)
            {
                // The element name smptpAddresses is the one the parser matches, so both must
                // change together. val must stay the only attribute, because the parser reads the
                // first attribute whatever its name.
                foreach (string item in emailStruct.SmtpAddresses)
                {
                    xmlw.WriteStartElement("smptpAddresses");
                    xmlw.WriteAttributeString("val", item);
                    xmlw.WriteEndElement();
                }
            }

            //Add recipientList
            if (emailStruct.RecipientList != null && emailStruct.RecipientList.Count > 0)
            {
                // One recipient element per list entry, in list order, carrying val as its only
                // attribute for the same reason.
                foreach (string item in emailStruct.RecipientList)
                {
                    xmlw.WriteStartElement("recipient");
                    xmlw.WriteAttributeString("val", item);
                    xmlw.WriteEndElement();
                }
            } 

            return true;
        }

    }
}
