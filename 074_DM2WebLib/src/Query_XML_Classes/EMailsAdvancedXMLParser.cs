/*
 * Reads an eMail element of query XML back into an EMailsAdvanced instance, reversing
 * EMailsAdvancedXMLBuilder. CheckCorrectNodeType tests the reader's current element name.
 * GetAttributeValues copies the known attributes of that element into properties. GetSubNodes
 * advances the reader through child elements until the eMail end tag. Attributes must be read
 * while the reader is still on the start element, because GetSubNodes moves past it. Empty values
 * and unparsable numbers are skipped, so those fields keep the constructor's defaults, and unknown
 * attributes and elements are ignored.
 */
using System;
using System.Linq;
using System.Xml;

namespace DM2WebLib.Query_XML_Classes
{
    /// <summary>
    /// Parses out the email structure from a eMailsAdvanced query XML
    /// </summary>
    internal class EMailsAdvancedXMLParser : dmQueryBaseXMLParser
    {
        
        /// <summary>
        /// overrides from the base class for specific logic for structure identification
        /// </summary>
        /// <param name="xmlr"></param>
        /// <returns></returns>
        protected override bool CheckCorrectNodeType(XmlTextReader xmlr)
        {
            // The comparison ignores case, so EMAIL or email also passes here.
            if (!xmlr.Name.Equals("eMail", StringComparison.OrdinalIgnoreCase))
                return false;

            return true;

        }

        /// <summary>
        /// gets structure specific subnodes and populates the subnodes list in the base class <see cref="dmQueryBaseXMLParser"/>
        /// </summary>
        /// <param name="xmlr"></param>
        /// <returns></returns>
        protected override bool GetSubNodes(ref XmlTextReader xmlr,ref object objInstance)
        {
            // A non-EMailsAdvanced instance yields null and makes the method return false.
            EMailsAdvanced emailInstance = objInstance as EMailsAdvanced;
            if (emailInstance == null)
                return false;

            // Reads node by node. It returns true at the eMail end tag and false if an eMail start
            // tag turns up first, and it throws if the input runs out before either.
            while ( xmlr.Read())
            {
                string name = xmlr.Name;
                // A string switch compares ordinally, so element names here must match their case
                // exactly.
                switch (name)
                {
                    case "eMail":
                        if (xmlr.NodeType == XmlNodeType.EndElement)
                           return true;
                        else
                           return false;

                    // Only the first attribute is read, whatever its name, and an empty value is
                    // not added. The Add relies on the SmtpAddresses list that the EMailsAdvanced
                    // constructor creates.
                    case "smptpAddresses":
                        if (xmlr.MoveToFirstAttribute() == true)
                        {
                            if (xmlr.Value.Length > 0)
                                emailInstance.SmtpAddresses.Add(xmlr.Value);
                        }
                        break;
                    // Same first-attribute rule, filling RecipientList.
                    case "recipient":
                        if (xmlr.MoveToFirstAttribute() == true)
                        {
                            if (xmlr.Value.Length > 0)
                                emailInstance.RecipientList.Add(xmlr.Value);
                        }
                        break;
                }
            }

            // Reached only when Read() returns false, meaning the document ended inside the eMail
            // element.
            throw new System.ApplicationException("Error Parsing Query XML; No end tag for eMail is present");
        }

        /// <summary>
        /// overrides from the base class for specific logic for structure identification
        /// </summary>
        /// <param name="xmlr"></param>
        /// <param name="objInstance"></param>
        /// <returns></returns>
        protected override bool GetAttributeValues(ref XmlTextReader xmlr, ref object objInstance)
        {
            EMailsAdvanced emailInstance = objInstance as EMailsAdvanced;
            if (emailInstance == null)
                return false;

            // Visits each attribute of the current element in document order; names not listed
            // below leave the instance unchanged.
            while (xmlr.MoveToNextAttribute() == true)
            {
                string name = xmlr.Name;
                switch (name)
                {
                    case "subject":
                        // Empty text is skipped, so a field the builder wrote as an empty string
                        // keeps the constructor's empty default.
                        if (xmlr.Value.Length > 0)
                            emailInstance.Subject = xmlr.Value;
                        break;

                    case "subjectIntraOper":
                        // res is declared in this case but reused by later ones, which C# allows
                        // because all switch sections share one scope; each TryParse assigns it
                        // before use.
                        int res;
                        // A non-integer value leaves the operator unchanged. A parsed integer is
                        // cast straight to the enum, e.g. 2 becomes (IntraFieldRelationOperator)2,
                        // whether or not a member has that value.
                        if(Int32.TryParse(xmlr.Value, out res))
                            emailInstance.SubjectIntraOperator = (IntraFieldRelationOperator)res;
                        break;

                    case "to":
                        if (xmlr.Value.Length > 0)
                            emailInstance.To = xmlr.Value;

                        break;

                    case "toIntraOper":
                        if(Int32.TryParse(xmlr.Value, out res))
                            emailInstance.ToIntraOperator = (IntraFieldRelationOperator)res;
                        break;
                    
                    case "from":
                        if (xmlr.Value.Length > 0)
                            emailInstance.From = xmlr.Value;
                        break;

                    case "fromIntraOper":
                        bool conversionSucceded = Int32.TryParse(xmlr.Value, out res);
                        if (conversionSucceded == true)
                            emailInstance.FromIntraOperator = (IntraFieldRelationOperator)res;
                        break;

                    case "cc":
                        if (xmlr.Value.Length > 0)
                            emailInstance.CC = xmlr.Value;
                        break;
                    
                    case "ccIntraOper":
                        if (Int32.TryParse(xmlr.Value, out res) == true)
                            emailInstance.CCIntraOperator = (IntraFieldRelationOperator)res;
                        break;
                    
                    case "bcc":
                        if (xmlr.Value.Length > 0)
                            emailInstance.BCC = xmlr.Value;
                        break;
                    
                    case "bccIntraOper":
                        if (Int32.TryParse(xmlr.Value, out res) == true)
                            emailInstance.BCCIntraOperator = (IntraFieldRelationOperator)res;
                        break;
                    
                    case "folderPath":
                        if (xmlr.Value.Length > 0)
                            emailInstance.FolderPath = xmlr.Value;
                        break;
                    
                    case "folderPathIntraOper":
                        if (Int32.TryParse(xmlr.Value, out res) == true)
                            emailInstance.FolderPathIntraOperator = (IntraFieldRelationOperator)res;
                        break;

                    // The builder writes Unix time as a ulong. An empty value, as written for an
                    // unset date, leaves DateTime.MinValue in place, which ValidatePrivateData
                    // treats as no date.
                    case "receiveFromDate":
                        ulong resulLong;
                        if(xmlr.Value.Length > 0)
                        {
                            if (UInt64.TryParse(xmlr.Value, out resulLong) == true)
                                emailInstance.ReceiveFromDate = Utilities.UnixTimeToDateTime(resulLong);
                        }
                        break;

                    // Parsed the same way as receiveFromDate and stored in ReceiveToDate.
                    case "receiveToDate":
                        if (xmlr.Value.Length > 0)
                        {
                            if (UInt64.TryParse(xmlr.Value, out resulLong) == true)
                                emailInstance.ReceiveToDate = Utilities.UnixTimeToDateTime(resulLong);
                        }
                        break;
                    
                    case "recipientListIntraOper":
                        if (Int32.TryParse(xmlr.Value, out res) == true)
                            emailInstance.RecipientListIntraOperator = (IntraFieldRelationOperator)res;
                        break;
                    
                    // The attribute is named smtpAddressesIntraOper while the child elements are
                    // named smptpAddresses; each must match what the builder writes.
                    case "smtpAddressesIntraOper":                        
                        if (Int32.TryParse(xmlr.Value, out res) == true)
                            emailInstance.SmtpAddressesIntraOperator = (IntraFieldRelationOperator)res;
                        break;

                    // An empty attachmentName is skipped, leaving the constructor's empty default.
                    case "attachmentName":
                        if (xmlr.Value.Length > 0)
                            emailInstance.AttachmentName = xmlr.Value;
                        break;
                    
                    case "attachmentNameIntraOper":                        
                        if (Int32.TryParse(xmlr.Value, out res) == true)
                            emailInstance.AttachmentNameIntraOperator = (IntraFieldRelationOperator)res;
                        break;
                }
            }

            return true;
        }
    }
}
