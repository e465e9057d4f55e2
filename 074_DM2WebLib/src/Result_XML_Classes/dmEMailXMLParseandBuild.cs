/*
 * Writes an EMail as an eMail element and reads it back. Every field travels as an attribute. The
 * builder writes them all, fills empty SMTP fields from their plain address counterparts and turns
 * the receive time into a Unix time number. The parser reads each known attribute and skips empty
 * values, so the matching property keeps its current value. It then consumes nodes up to the
 * closing eMail tag, since the element carries no children of its own.
 */
namespace DM2WebLib.Result_XML_Classes
{
    using System;
    using System.Xml;


    #region eMailXMLBuilder
    internal class EMailXMLBuilder : dmResultBaseXMLBuilder
    {
        protected override bool CheckCorrectNodeType(IdmResultSetBase resultStructure)
        {
            // Matches the exact full type name, so subclasses of EMail are refused.
            if ((resultStructure.GetType().ToString()).Equals(typeof(EMail).ToString()))
            {
                return true;
            }
            return false;
        }

        protected override bool StartThisNode(ref XmlTextWriter xmlw)
        {            
            xmlw.WriteStartElement("eMail");
            return true;
        }

        protected override bool CloseThisNode(ref XmlTextWriter xmlw)
        {
            xmlw.WriteEndElement();
            return true;
        }

        protected override bool PopulateThisNode(ref XmlTextWriter xmlw, IdmResultSetBase resultStructure)
        {
            EMail thisStructure = resultStructure as EMail;
            if (thisStructure == null)
            {
                return false;
            }

            // A null property value yields an empty attribute, which the parser skips, so the
            // property comes back null.
            xmlw.WriteAttributeString("mailBox", thisStructure.MailBox);
            xmlw.WriteAttributeString("subject", thisStructure.Subject);

            // An unset time, left at DateTime.MinValue by the EMail constructor, is written as 0
            // rather than converted.
            if (thisStructure.RecieveTime != DateTime.MinValue)
            {
                xmlw.WriteAttributeString("recieveTime", Utilities.DateTimeToUnixTime(thisStructure.RecieveTime).ToString());
            }
            else
            {
                xmlw.WriteAttributeString("recieveTime", 0.ToString());
            }
            
            xmlw.WriteAttributeString("links", thisStructure.Links);
            xmlw.WriteAttributeString("linkOwners", thisStructure.LinkOwners);
            xmlw.WriteAttributeString("attachedTo", thisStructure.AttachedTo);
            xmlw.WriteAttributeString("attachments", thisStructure.Attachments);
            xmlw.WriteAttributeString("attachmentName", thisStructure.AttachmentName);
            xmlw.WriteAttributeString("to", thisStructure.To);
            xmlw.WriteAttributeString("from", thisStructure.From);
            xmlw.WriteAttributeString("cc", thisStructure.CC);
            xmlw.WriteAttributeString("bcc", thisStructure.BCC);


            // Each SMTP attribute falls back to its plain field when null. With To set and SMTPTo
            // null, smtpto repeats the To value, so after a round trip SMTPTo holds that value
            // instead of null.
            xmlw.WriteAttributeString("smtpto", (thisStructure.SMTPTo == null) ? thisStructure.To : thisStructure.SMTPTo);
            xmlw.WriteAttributeString("smtpfrom", (thisStructure.SMTPFrom == null) ? thisStructure.From : thisStructure.SMTPFrom);
            xmlw.WriteAttributeString("smtpcc", (thisStructure.SMTPCC == null) ? thisStructure.CC : thisStructure.SMTPCC);
            xmlw.WriteAttributeString("smtpbcc", (thisStructure.SMTPBCC == null) ? thisStructure.BCC : thisStructure.SMTPBCC);

            // Written as a signed decimal integer, the form that Int32.TryParse reads back.
            xmlw.WriteAttributeString("messageFlags", thisStructure.MessageFlags.ToString());

            return true;
        }

        protected override bool PopulateSubNodes(ref XmlTextWriter xmlw, IdmResultSetBase resultStructure)
        {
            return true; // nothing to do
        }
    }
    #endregion

    #region eMailXMLParser
    internal class EMailXMLParser : dmResultBaseXMLParser
    {
        protected override bool CheckCorrectNodeType(XmlTextReader xmlr)
        {
            // The name is compared ignoring case, so an EMAIL element is accepted too, while the
            // sub-node loop below matches eMail exactly.
            if (!xmlr.Name.Equals("eMail", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs only for a non-empty element, because the base ParseXML checks IsEmptyElement
        /// before calling it; it skips every node until the closing eMail tag.
        /// </summary>
        protected override bool GetSubNodes(ref XmlTextReader xmlr, ref object objInstance)
        {
            EMail ThisStructure = objInstance as EMail;
            if (ThisStructure == null)
            {
                return false;
            }

            // Reads past child nodes, text and whitespace alike; only nodes named eMail are acted
            // on.
            while (xmlr.Read())
            {
                switch (xmlr.Name)
                {
                    case "eMail":
                        // A second eMail start tag inside this one is treated as malformed and
                        // throws.
                        if (xmlr.NodeType == XmlNodeType.EndElement)
                        {
                            return true; 
                        }
                        throw new ApplicationException("Wrong XML Format, No end tag <\\eMail> found");

                    default:
                        continue;
                }
            }

            // Reached when the input ends before the closing eMail tag.
            throw new ApplicationException("Error Parsing Query XML; No end tag for eMail is present");
        }

        protected override bool GetAttributeValues(ref XmlTextReader xmlr, ref object objInstance)
        {
            EMail ThisStructure = objInstance as EMail;
            if (ThisStructure == null)
            {
                return false;
            }

            // Attributes are visited in document order; unknown names fall through to the default
            // branch and are ignored.
            while (xmlr.MoveToNextAttribute())
            {
                switch (xmlr.Name)
                {
                    case "mailBox":
                        // Empty values are skipped throughout this switch, so an empty attribute
                        // leaves the property as it was, which is null for a fresh EMail.
                        if (xmlr.Value.Length > 0)
                        {
                            ThisStructure.MailBox = xmlr.Value;
                        }
                        break;

                    case "subject":
                        if (xmlr.Value.Length > 0)
                        {
                            ThisStructure.Subject = xmlr.Value;
                        }
                        break;
                    
                    case "recieveTime":
                        if (xmlr.Value.Length > 0)
                        {
                            UInt64 thisuint;
                            // Any value that parses, including the 0 written for an unset time, is
                            // passed to Utilities.UnixTimeToDateTime; text that does not parse
                            // leaves RecieveTime unchanged.
                            if (UInt64.TryParse(xmlr.Value, out thisuint))
                            {
                                ThisStructure.RecieveTime = Utilities.UnixTimeToDateTime(thisuint);
                            }
                        }
                        break;

                    case "links":
                        if (xmlr.Value.Length > 0)
                        {
                            ThisStructure.Links = xmlr.Value;
                        }
                        break;

                    case "linkOwners":
                        if (xmlr.Value.Length > 0)
                        {
                            ThisStructure.LinkOwners = xmlr.Value;
                        }
                        break;

                    case "attachedTo":
                        if (xmlr.Value.Length > 0)
                        {
                            ThisStructure.AttachedTo = xmlr.Value;
                        }
                        break;

                    case "attachments":
                        if (xmlr.Value.Length > 0)
                        {
                            ThisStructure.Attachments = xmlr.Value;
                        }
                        break;

                    case "to":
                        if (xmlr.Value.Length > 0)
                        {
                            ThisStructure.To = xmlr.Value;
                        }
                        break;

                    case "from":
                        if (xmlr.Value.Length > 0)
                        {
                            ThisStructure.From = xmlr.Value;
                        }
                        break;

                    case "cc":
                        if (xmlr.Value.Length > 0)
                        {
                            ThisStructure.CC = xmlr.Value;
                        }
                        break;

                    case "bcc":
                        if (xmlr.Value.Length > 0)
                        {
                            ThisStructure.BCC = xmlr.Value;
                        }
                        break;

                    case "smtpto":
                        if (xmlr.Value.Length > 0)
                        {
                            ThisStructure.SMTPTo = xmlr.Value;
                        }
                        break;

                    case "smtpfrom":
                        if (xmlr.Value.Length > 0)
                        {
                            ThisStructure.SMTPFrom = xmlr.Value;
                        }
                        break;

                    case "smtpcc":
                        if (xmlr.Value.Length > 0)
                        {
                            ThisStructure.SMTPCC = xmlr.Value;
                        }
                        break;


                    case "smtpbcc":
                        if (xmlr.Value.Length > 0)
                        {
                            ThisStructure.SMTPBCC = xmlr.Value;
                        }
                        break;

                    case "attachmentName":
                        if (xmlr.Value.Length > 0)
                        {
                            ThisStructure.AttachmentName = xmlr.Value;
                        }
                        break;

                    case "messageFlags":
                        if (xmlr.Value.Length > 0)
                        {
                            int thisnum;
                            // A non-numeric value leaves MessageFlags at its current value, which
                            // is 0 for a fresh EMail.
                            if (Int32.TryParse(xmlr.Value, out thisnum))
                            {
                                ThisStructure.MessageFlags = thisnum;
                            }     
                        }
                        break;

                    default:

                        break;



                }
            }    
            // Returns true even when no attribute was recognised.
            return true;
        }
    }
    #endregion
}
