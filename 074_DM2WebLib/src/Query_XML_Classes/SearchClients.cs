using System;
namespace DM2WebLib.Query_XML_Classes
{
    /// <summary>
    ///This clientcomputer derived class is defined to implement the validate and xml parser and builder functions for
    ///that this class will delegate
    /// </summary>

    public class SearchClients : dmQueryBase
    {
        #region Overriden APIs for this objet

        /// <summary>
        /// Validates the data which is not private to this class, and more abt the children
        /// </summary>
        /// <param name="resultStructure"></param>
        /// <param name="modifyRequest"></param>
        /// <returns></returns>
        protected override ValidationReturnTypes ValidateAgainstChildData(IdmQueryBase queryStructure, bool modifyRequest)
        {
            // Only a SearchClient may be added as a child; the match is on the full type name, so
            // a subclass of SearchClient is rejected as an error.
            if (queryStructure.GetType().ToString() == typeof(SearchClient).ToString())
                return ValidationReturnTypes.acceptable;

            return ValidationReturnTypes.error;
        }
        /// <summary>
        /// Creates the XML builder object which can create the XML for this object
        /// </summary>
        /// <param name="xmlbuilder"></param>
        /// <returns></returns>
        protected override bool CreateQueryBuilder(out IXMLBuilder xmlbuilder)
        {
            // The constructor never returns null, so this method always returns true.
            xmlbuilder = new SearchClientsXMLBuilder();
            if (xmlbuilder != null)
                return true;
            else
                return false;
        }
        /// <summary>
        /// Creates the XML Parser object which can parse the XML for this object and its children
        /// </summary>
        /// <param name="xmlParser"></param>
        /// <returns></returns>
        protected override bool CreateXMLParser(out IXMLParser xmlParser)
        {
            xmlParser = new SearchClientsXMLParser();
            if (xmlParser != null)
                return true;
            else
                return false;
        }
        /// <summary>
        /// Validates the data and values which are private to this object
        /// </summary>
        /// <returns></returns>
        protected override bool ValidatePrivateData()
        {
            return true;
        }
        /// <summary>
        /// Provides detail to the baseclas on which kind of data can be there in a list of nde types
        /// </summary>
        /// <param name="nodeTypeString"></param>
        /// <returns></returns>
        protected override bool IsMultipleSubNodeType(string nodeTypeString)
        {

            // The comparison ignores case, while SearchClientsXMLBuilder looks up the node list
            // with the exact full type name of SearchClient.
            if (nodeTypeString.Equals(typeof(SearchClient).ToString(), StringComparison.InvariantCultureIgnoreCase))
                return true;
            return false;
        }

        /// <summary>
        /// SearchClient children are optional, so a searchClients element with no clients still
        /// builds without throwing.
        /// </summary>
        internal override bool IsOptionalSubNode(System.Type nodeType)
        {
            if (nodeType.ToString() == typeof(SearchClient).ToString())
                return true;
            else
                return false;
        }
        #endregion
    }
}
