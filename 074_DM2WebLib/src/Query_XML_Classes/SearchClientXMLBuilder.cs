using System;
using System.Xml;
namespace DM2WebLib.Query_XML_Classes
{
    /// <summary>
    /// The SearchClient XML Builder class derived from the IXMLBuilder
    /// This class uses the client xml builder delegation object
    /// This object implements all the required abstract APIs required by this builder object
    /// </summary>
    public class SearchClientXMLBuilder : dmQueryBaseXMLBuilder
    {
        #region Overriden APIs from the base class object.
        /// <summary>
        /// This checks that the input query strucutre is of the correct type
        /// </summary>
        /// <param name="queryStructure"></param>
        /// <returns></returns>
        protected override bool CheckCorrectNodeType(IdmQueryBase queryStructure)
        {
            // The exact runtime type must be SearchClient.
            if (queryStructure.GetType().ToString() == typeof(SearchClient).ToString())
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
            // The name must stay "searchClient", because SearchClientsXMLParser and
            // SearchClientXMLParser both dispatch on it.
            xmlw.WriteStartElement("searchClient");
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
            SearchClient searchClientObj = queryStructure as SearchClient;//Try to type cast input object to the curr relevant object
            if (searchClientObj == null)//If failed
                return false;

            // ClientId is written as its default ToString text; SearchClientXMLParser reads it
            // back as a uint.
            xmlw.WriteAttributeString("id", searchClientObj.ClientId.ToString());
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
            
            // Try to type cast input object to the curr relevant object

            SearchClient searchClientObj = queryStructure as SearchClient;

            if (searchClientObj == null)//If failed
                return false;

            // The children are AppTypeAdmin nodes. The builder skips them when there are none and
            // they are optional.
            IdmQueryBase[] objList = searchClientObj.GetNodeList(typeof(AppTypeAdmin).ToString());
            // Unlike SearchClientsXMLBuilder, this check also treats an empty array as "no
            // children".
            if (objList == null || objList.Length ==0)
            {
                if (!searchClientObj.IsOptionalSubNode(typeof(AppTypeAdmin)))
                    throw new InvalidOperationException("Node information not right");

                return true;
            }
            else
            {
                foreach (IdmQueryBase node in objList)
                {
                    AppTypeAdmin obj = node as AppTypeAdmin;
                    if (obj != null)
                    {
                        // A failed child build throws here rather than returning false as the
                        // searchClients builder does.
                        if (!obj.BuildChainedXML(ref  xmlw))
                            throw new InvalidOperationException("Unable to Build XML");
                    }
                }
            }

            return true;

        }
        #endregion
    }
}
