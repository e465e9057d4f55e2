/*
 * Query node that names a search client by a numeric id, which must be non-zero. It allows
 * AppTypeAdmin structures as optional, repeatable children, and serialization goes through
 * SearchClientXMLBuilder and SearchClientXMLParser.
 */
using System;

namespace DM2WebLib.Query_XML_Classes
{
    public class SearchClient:dmQueryBase
    {
        #region Private Members

        private uint _clientId;

        #endregion

        #region Public Members
        public uint ClientId
        {
            get { return _clientId; }
            set { _clientId = value; }
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Only an exact AppTypeAdmin child is acceptable; any other type, including a subclass, is
        /// an error.
        /// </summary>
        protected override ValidationReturnTypes ValidateAgainstChildData(IdmQueryBase queryStructure, bool modifyRequest)
        {
            if (queryStructure.GetType().ToString() == typeof(AppTypeAdmin).ToString())
            {
                return ValidationReturnTypes.acceptable;
            }
            return ValidationReturnTypes.error;
        }

        protected override bool CreateQueryBuilder(out IXMLBuilder xmlbuilder)
        {
            xmlbuilder = new SearchClientXMLBuilder();
            if (xmlbuilder != null)
            {
                return true;
            }
            return false;
        }

        protected override bool CreateXMLParser(out IXMLParser xmlParser)
        {
            xmlParser = new SearchClientXMLParser();
            if (xmlParser != null)
            {
                return true;

            }
            return false;
        }

        /// <summary>
        /// A ClientId of 0, the field's default, makes the node invalid, so the id has to be set or
        /// parsed before validation.
        /// </summary>
        protected override bool ValidatePrivateData()
        {
            if (_clientId == 0)
            {
                return false;
            }

            return true;
        }

        protected override bool IsMultipleSubNodeType(string nodeTypeString)
        {
            // The type name is compared ignoring case, and a match lets AppTypeAdmin occur several
            // times under one client.
            if (nodeTypeString.Equals(typeof(AppTypeAdmin).ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                return true;
            }

            return false;
        }
        internal override bool IsOptionalSubNode(Type nodeType)
        {
            if (nodeType.ToString() == typeof(AppTypeAdmin).ToString())
            {
                return true;
            }
            return false;
        }
        #endregion
    }
}
