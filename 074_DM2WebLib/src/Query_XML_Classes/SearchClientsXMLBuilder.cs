using System;
using System.Xml;
namespace DM2WebLib.Query_XML_Classes
{
    /// <summary>
    /// The SearchClients XML Builder class derived from the IXMLBuilder
    /// This class uses the SearchClients xml builder delegation object
    /// This object implements all the required abstract APIs required by this builder object
    /// </summary>
    public class SearchClientsXMLBuilder : dmQueryBaseXMLBuilder
    {
        #region Overriden APIs from the base class object.
        /// <summary>
        /// This checks that the input query strucutre is of the correct type
        /// </summary>
        /// <param name="queryStructure"></param>
        /// <returns></returns>
        protected override bool CheckCorrectNodeType(IdmQueryBase queryStructure)
        {
            // The exact runtime type must be SearchClients; a derived type does not match.
            if (queryStructure.GetType().ToString() == typeof(SearchClients).ToString())
                return true;
            else
                return false;
        }
        /// <summary>
        /// Creates the START tag for the object from this builder
        /// </summary>
        /// <param name="xmlw"></param>
        /// <returns></returns>
        protected override bool StartThisNode(ref XmlTextWriter xmlw)
        {
            // The element name must stay "searchClients", because SearchClientsXMLParser matches
            // on that name.
            xmlw.WriteStartElement("searchClients");
            return true;
        }

        /// <summary>
        /// Creates the End Tag for this objet created by this builder
        /// </summary>
        /// <param name="xmlw"></param>
        /// <returns></returns>
        protected override bool CloseThisNode(ref XmlTextWriter xmlw)
        {
            xmlw.WriteEndElement();
            return true;
        }
        /// <summary>
        /// Populates the object created by this builder, it validates the object for the data
        /// </summary>
        /// <param name="xmlw"></param>
        /// <param name="queryStructure"></param>
        /// <returns></returns>
        protected override bool PopulateThisNode(ref XmlTextWriter xmlw, IdmQueryBase queryStructure)
        {
            // The searchClients element carries no attributes, so this step only checks the type.
            SearchClients searchClientObj = queryStructure as SearchClients;//Try to type cast input object to the curr relevant object

            if (searchClientObj == null)//If failed
                return false;

            return true;
        }
        /// <summary>
        /// Populates all the children nodes required to be created by this built and delegation to the child builders
        /// </summary>
        /// <param name="xmlw"></param>
        /// <param name="queryStructure"></param>
        /// <returns></returns>
        /// 


        protected override bool PopulateSubNodes(ref XmlTextWriter xmlw, IdmQueryBase queryStructure)
        {
            SearchClients searchClientObj = queryStructure as SearchClients;//Try to type cast input object to the curr relevant object

            if (searchClientObj == null)//If failed
                return false;

            // GetNodeList returns null when the owner does not report SearchClient as a multiple
            // sub-node type, and an empty array when there are no clients.
            IdmQueryBase [] objList =searchClientObj.GetNodeList( typeof(SearchClient).ToString());
            if (objList == null)
            {
                // Missing clients throw only when SearchClient is not optional, and SearchClients
                // reports it as optional.
                if (!searchClientObj.IsOptionalSubNode(typeof(SearchClient )))
                    throw new InvalidOperationException("Node information not right");
            }
            else
            {
                foreach (IdmQueryBase node in objList)
                {
                    SearchClient obj = node as SearchClient;
                    // Nodes of any other type are skipped without being written.
                    if (obj != null)
                    {
                        // The first child that fails to build stops the loop, and the output is
                        // left with a partly written element.
                        if (!obj.BuildChainedXML(ref  xmlw))
                            return false;
                    }

                }
            }
            return true;

        }
        #endregion
    }
}
