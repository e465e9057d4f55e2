/*
 * Models the top-level DM2ContentIndexing_SearchRequest element and converts it to and from XML.
 * DM2Search holds no fields of its own; its content lives in child nodes added through
 * AddQueryStructure and found again by full type name with GetNode. These are CommonFields
 * (cFieldsAllUsers), AppTypeAdvanced (appTypeSpecific) and CommonFieldsAdminComp
 * (cFieldsAdminComp). DM2SearchXMLBuilder writes the element without attributes and then those
 * children in that fixed order, while DM2SearchXMLParser reads them in any order.
 */
namespace DM2WebLib.Query_XML_Classes
{
    using System;
    using System.Security;
    using System.Xml;

    public class DM2Search : dmQueryBase
    {
        /// <summary>
        /// Accepts DM2Search, CommonFields, AppTypeAdvanced and CommonFieldsAdminComp children,
        /// compared by full type name; any other type is reported as error.
        /// </summary>
        protected override ValidationReturnTypes ValidateAgainstChildData(IdmQueryBase queryStructure, bool modifyRequest)
        {
            if (queryStructure.GetType().ToString() == typeof(DM2Search).ToString())
            {
                return ValidationReturnTypes.acceptable;
            }
            else if (queryStructure.GetType().ToString() == typeof(CommonFields).ToString())
            {
                return ValidationReturnTypes.acceptable;
            }
            else if (queryStructure.GetType().ToString() == typeof(AppTypeAdvanced).ToString())
            {
                return ValidationReturnTypes.acceptable;
            }
            else if (queryStructure.GetType().ToString() == typeof(CommonFieldsAdminComp).ToString())
            {
                return ValidationReturnTypes.acceptable;
            }
            else
                return ValidationReturnTypes.error;
        }

        protected override bool CreateQueryBuilder(out IXMLBuilder xmlbuilder)
        {
            xmlbuilder = new DM2SearchXMLBuilder();
            if (xmlbuilder != null)
            {
                return true;
            }
            else return false;
        }

        protected override bool CreateXMLParser(out IXMLParser xmlParser)
        {
            xmlParser = new DM2SearchXMLParser();
            if (xmlParser != null)
            {
                return true;
            }
            else return false;
        }

        protected override bool ValidatePrivateData()
        {
            return true;
        }

        protected override bool IsMultipleSubNodeType(string nodeTypeString)
        {
            return false;
        }

        /// <summary>
        /// Only CommonFields is required; AppTypeAdvanced, CommonFieldsAdminComp and every other
        /// type are optional.
        /// </summary>
        internal override bool IsOptionalSubNode(Type nodeType)
        {
            if (nodeType == typeof(CommonFields))
            {
                return false;
            }
            else if (nodeType == typeof(AppTypeAdvanced))
            {
                return true;
            }
            else if (nodeType == typeof(CommonFieldsAdminComp))
            {
                return true;
            }
            else
                return true;
        }

        /// <summary>
        /// Reads the source from the CommonFields child, and reports FastRequestSource.none when
        /// that child has not been added.
        /// </summary>
        public FastRequestSource QuerySource
        {
            get
            {
                CommonFields cFields = GetNode(typeof(CommonFields).ToString()) as CommonFields;
                if (cFields != null)
                {
                    return cFields.QuerySource;
                }
                else
                {
                    return FastRequestSource.none;
                }
            }
        }
    }


    /// <summary>
    /// Writes a DM2Search as a DM2ContentIndexing_SearchRequest element with its child nodes.
    /// </summary>
    public class DM2SearchXMLBuilder : dmQueryBaseXMLBuilder
    {
        /// <summary>
        /// Accepts only a DM2Search, compared by full type name.
        /// </summary>
        protected override bool CheckCorrectNodeType(IdmQueryBase queryStructure)
        {
            if (queryStructure.GetType().ToString() == typeof(DM2Search).ToString())
            {
                return true;
            }
            else
                return false;
        }

        protected override bool StartThisNode(ref XmlTextWriter xmlw)
        {
            xmlw.WriteStartElement("DM2ContentIndexing_SearchRequest");
            return true;
        }

        protected override bool CloseThisNode(ref XmlTextWriter xmlw)
        {
            xmlw.WriteEndElement();
            return true;
        }

        /// <summary>
        /// The request element carries no attributes of its own.
        /// </summary>
        protected override bool PopulateThisNode(ref XmlTextWriter xmlw, IdmQueryBase queryStructure)
        {
            return true;
        }

        /// <summary>
        /// Writes the children in the order CommonFields, AppTypeAdvanced, CommonFieldsAdminComp. A
        /// missing CommonFields throws InvalidOperationException, because IsOptionalSubNode reports
        /// it as required. A CommonFields build failure returns false, while a build failure of
        /// either of the other two throws ApplicationException.
        /// </summary>
        protected override bool PopulateSubNodes(ref XmlTextWriter xmlw, IdmQueryBase queryStructure)
        {
            DM2Search DM2Search_obj = queryStructure as DM2Search;
            if (DM2Search_obj == null)
            {
                return false;
            }

            CommonFields cFields = DM2Search_obj.GetNode(typeof(CommonFields).ToString()) as CommonFields;
            if (cFields == null)
            {
                if (DM2Search_obj.IsOptionalSubNode(typeof(CommonFields)) == false)
                {
                    //if hte node is not optional then we should report an error because the node is not optional!
                    throw new InvalidOperationException("Node information not right");
                }
            }
            else
            {
                if (cFields.BuildChainedXML(ref xmlw) == false)
                {
                    return false;
                }
            }

            AppTypeAdvanced appTypeAdvanced = DM2Search_obj.GetNode(typeof(AppTypeAdvanced).ToString()) as AppTypeAdvanced;
            if (appTypeAdvanced == null)
            {
                if (DM2Search_obj.IsOptionalSubNode(typeof(AppTypeAdvanced)) == false)
                {
                    throw new InvalidOperationException("Node information not right");
                }
            }
            else
            {
                if (appTypeAdvanced.BuildChainedXML(ref xmlw) == false)
                {
                    throw new ApplicationException("Error Building XML for AppTypeSpecific node");
                }
            }//else 

            CommonFieldsAdminComp cFieldsAdminComp = DM2Search_obj.GetNode(typeof(CommonFieldsAdminComp).ToString()) as CommonFieldsAdminComp;
            if (cFieldsAdminComp == null)
            {
                if (DM2Search_obj.IsOptionalSubNode(typeof(CommonFieldsAdminComp)) == false)
                {
                    throw new InvalidOperationException("Node information not right");
                }
            }
            else
            {
                if (cFieldsAdminComp.BuildChainedXML(ref xmlw) == false)
                {
                    throw new ApplicationException("Error Building XML for AppTypeSpecific node");
                }
            }//else 

            return true;
        }

    }//class

    /// <summary>
    /// Reads a DM2ContentIndexing_SearchRequest element into a DM2Search.
    /// </summary>
    class DM2SearchXMLParser : dmQueryBaseXMLParser
    {
        protected override bool CheckCorrectNodeType(XmlTextReader xmlr)
        {
            // Checks the element name ignoring case, while GetSubNodes matches child names with
            // exact case.
            if (xmlr.Name.Equals("DM2ContentIndexing_SearchRequest", StringComparison.OrdinalIgnoreCase) == false)
            {
                //this is not the right node for this class!
                return false;
            }
            else
                return true;
        }

        /// <summary>
        /// Reads nodes until the request's end tag and hands each known child to its own ParseXML.
        /// A cFieldsAllUsers or cFieldsAdminComp child that fails to parse is left out without
        /// error, while a failing appTypeSpecific child throws ApplicationException. Other names
        /// are skipped, and reaching the end of input also returns true.
        /// </summary>
        protected override bool GetSubNodes(ref XmlTextReader xmlr, ref object objInstance)
        {
            DM2Search dm2s = objInstance as DM2Search;
            if (dm2s == null)
            {
                return false;
            }

            while (xmlr.Read())
            {
                switch (xmlr.Name)
                {
                    case "cFieldsAllUsers":
                        CommonFields cFields = new CommonFields();
                        if (cFields.ParseXML(ref xmlr) == true)
                        {
                            dm2s.AddQueryStructure(cFields);
                        }
                        else
                        {
                        }
                        break;

                    case "cFieldsAdminComp":
                        CommonFieldsAdminComp cFieldsAdminComp = new CommonFieldsAdminComp();
                        if (cFieldsAdminComp.ParseXML(ref xmlr) == true)
                        {
                            dm2s.AddQueryStructure(cFieldsAdminComp);
                        }
                        else
                        {
                        }
                        break;

                    case "appTypeSpecific":
                        AppTypeAdvanced appTypeAdvanced = new AppTypeAdvanced();
                        if (appTypeAdvanced.ParseXML(ref xmlr) == true)
                        {
                            dm2s.AddQueryStructure(appTypeAdvanced);
                        }
                        else
                        {
                            throw new ApplicationException("Error Parsing the Query AppTypeSpecific node");
                        }
                        break;

                    // The start tag of the request itself is skipped; only its end tag ends the
                    // loop.
                    case "DM2ContentIndexing_SearchRequest":
                        if (xmlr.NodeType == XmlNodeType.EndElement)
                        {
                            //we are done with this node!
                            return true;
                        }
                        else
                        {
                            //next node will be its subnode anyway! continue
                            continue;
                        }

                    default:
                        break;
                }// switch
            }//while

            return true;
        }

        /// <summary>
        /// The request element has no attributes to read.
        /// </summary>
        protected override bool GetAttributeValues(ref XmlTextReader xmlr, ref object objInstance)
        {
            return true;
        }
    }//class
}//namespace
