/*
 * Represents the appTypeSpecific query node, a container whose only recognised children are one
 * EMailsAdvanced and one FilesAdvanced node, and overrides the dmQueryBase factory methods to
 * return its own builder and parser. On output the builder writes the appTypeSpecific element,
 * then the email child, then the files child, each through that child's BuildChainedXML. On input
 * the parser reads forward to the closing appTypeSpecific tag. It hands each eMail or files
 * element to a new child's ParseXML and attaches the child with AddQueryStructure. Type checks
 * throughout compare full type-name strings, so only exact runtime types match, not subclasses.
 */
using System;
using System.Linq;
using DM2WebLib.Utils;
using System.Xml;

namespace DM2WebLib.Query_XML_Classes
{
    public class AppTypeAdvanced : dmQueryBase
    {
        protected override bool CreateQueryBuilder(out IXMLBuilder xmlbuilder)
        {
            xmlbuilder = new AppTypeAdvancedXMLBuilder();
            if (xmlbuilder != null)
            {
                return true;
            }
            return false;
        }

        protected override bool CreateXMLParser(out IXMLParser xmlParser)
        {
            xmlParser = new AppTypeAdvancedXMLParser();
            if (xmlParser != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A nested AppTypeAdvanced is an error, an email or files node is acceptable, and any
        /// other type is ignored.
        /// </summary>
        protected override ValidationReturnTypes ValidateAgainstChildData(IdmQueryBase queryStructure, bool modifyRequest)
        {
            if (queryStructure.GetType().ToString() == typeof(AppTypeAdvanced).ToString())
                return ValidationReturnTypes.error;
            if (queryStructure.GetType().ToString() == typeof(EMailsAdvanced).ToString())
                return ValidationReturnTypes.acceptable;
            if (queryStructure.GetType().ToString() == typeof(FilesAdvanced).ToString())
                return ValidationReturnTypes.acceptable;
            return ValidationReturnTypes.ignored;
        }

        protected override bool ValidatePrivateData()
        {
            // Valid only when _nodeCollection holds at least one entry, so an appTypeSpecific node
            // with neither child fails validation.
            if (_nodeCollection.Count <= 0)
                return false;
            return true;
        }

        protected override bool IsMultipleSubNodeType(string nodeTypeString)
        {
            // Reports no child type as repeatable, whatever name is passed.
            return false;
        }

        internal override bool IsOptionalSubNode(Type nodeType)
        {
            //
            //return if the node is a subnode as well as an optional
            //node type
            //
            if (nodeType.ToString() == typeof(FilesAdvanced).ToString())
                return true;
            if (nodeType.ToString() == typeof(EMailsAdvanced).ToString())
                return true;
            return false;
        }
    }

    internal class AppTypeAdvancedXMLBuilder : dmQueryBaseXMLBuilder
    {
        protected override bool CheckCorrectNodeType(IdmQueryBase queryStructure)
        {
            if (queryStructure.GetType().ToString() == typeof(AppTypeAdvanced).ToString())
                return true;
            return false;
        }
        protected override bool StartThisNode(ref XmlTextWriter xmlw)
        {
            xmlw.WriteStartElement("appTypeSpecific");
            return true;
        }
        protected override bool CloseThisNode(ref XmlTextWriter xmlw)
        {
            xmlw.WriteEndElement();
            return true;
        }
        /// <summary>
        /// The element carries no attributes, so nothing is written between the start tag and the
        /// child nodes.
        /// </summary>
        protected override bool PopulateThisNode(ref XmlTextWriter xmlw, IdmQueryBase queryStructure)
        {
            return true;
        }
        protected override bool PopulateSubNodes(ref XmlTextWriter xmlw, IdmQueryBase queryStructure)
        {
            AppTypeAdvanced at = queryStructure as AppTypeAdvanced;
            if (at == null)
                return false;
            // Children are looked up by full type-name string. Email is written before files,
            // which fixes their order in the XML. Because IsOptionalSubNode is true for both, the
            // InvalidOperationException branches are not reached for these two types and a missing
            // child is simply left out.
            EMailsAdvanced em = at.GetNode(typeof(EMailsAdvanced).ToString()) as EMailsAdvanced;
            if (em == null)
            {
                if (!at.IsOptionalSubNode(typeof(EMailsAdvanced)))
                    throw new InvalidOperationException("Mandatory SubNode is not present");
            }
            else
            {
                // A child that fails to build raises an exception rather than making this method
                // return false.
                if (!em.BuildChainedXML(ref xmlw))
                    throw new ApplicationException("Building EmailSubnode failed");
            }

            FilesAdvanced fs = at.GetNode(typeof(FilesAdvanced).ToString()) as FilesAdvanced;
            if (fs == null)
            {
                if (!at.IsOptionalSubNode(typeof(FilesAdvanced)))
                    throw new InvalidOperationException("Mandatory SubNode is not present");
            }
            else
            {
                if (!fs.BuildChainedXML(ref xmlw))
                    throw new ApplicationException("Building FilesSubnode failed");
            }
            return true;
        }
    }

    /// <summary>
    /// The class to hold all of the apptypespeicfic node information
    /// </summary>
    internal class AppTypeAdvancedXMLParser : dmQueryBaseXMLParser
    {
        /// <summary>
        /// This is default implmentation and most probably will not be called as this
        /// node does not have any attributes
        /// </summary>
        /// <param name="xmlr"></param>
        /// <returns></returns>
        protected override bool CheckCorrectNodeType(XmlTextReader xmlr)
        {
            // This match ignores case, while GetSubNodes matches element names case-sensitively
            // through its switch.
            if (!xmlr.Name.Equals("appTypeSpecific", StringComparison.OrdinalIgnoreCase))
                return false;
            return true;
        }

        protected override bool GetSubNodes(ref XmlTextReader xmlr, ref object objInstance)
        {
            AppTypeAdvanced at = objInstance as AppTypeAdvanced;
            if (at == null)
                return false;

            //
            // Keep reading till we hit the end of the appTypeSpecific node
            //
            while (xmlr.Read())
            {
                // The switch tests the name only, not the node type, which is why the
                // appTypeSpecific case checks NodeType to tell the closing tag from an opening
                // one.
                switch (xmlr.Name)
                {
                    //
                    // We know that there can be only one EMail subnode
                    //
                    case "eMail":
                        // The new child parses from the current reader position and is then
                        // attached to this node; a parse or attach failure throws instead of
                        // returning false.
                        EMailsAdvanced em = new EMailsAdvanced();
                        if (!em.ParseXML(ref xmlr))
                            throw new ApplicationException("Error paring the Query EMail Node");
                        if (!at.AddQueryStructure(em))
                            throw new ApplicationException("Error adding the Query EMail Node in to the parent");
                        break;
                    //
                    // We know that there can be only one Files subnode
                    //
                    case "files":
                        FilesAdvanced fs = new FilesAdvanced();
                        if (!fs.ParseXML(ref xmlr))
                            throw new ApplicationException("Error paring the Query Files Node");
                        if (!at.AddQueryStructure(fs))
                            throw new ApplicationException("Error adding the Query Files Node in to the parent");
                        break;

                    case "appTypeSpecific":
                        // The closing tag ends this node successfully, while an opening
                        // appTypeSpecific nested inside this one makes the parse fail.
                        if (xmlr.NodeType == XmlNodeType.EndElement)
                        {
                            return true;
                        }
                        return false;

                    default:
                        break;
                }
            }
            // Reached only when the reader runs out before the closing tag, which still counts as
            // success.
            return true;
        }

        protected override bool GetAttributeValues(ref XmlTextReader xmlr, ref object objInstance)
        {
            // The element has no attributes, so this succeeds without touching the reader.
            return true;
        }
    }
}
