using System;
using System.Collections;
using System.Xml;
namespace DM2WebLib.Query_XML_Classes
{
	/// <summary>
	/// Base for every query node: holds child nodes and dispatches to per-type builders and
	/// parsers, which subclasses choose by overriding the virtual factory and validation methods.
	/// </summary>
	public class dmQueryBase : IdmQueryBase
	{
		/// <summary>
		/// Children are matched by their full runtime type name, so two instances of one class
		/// count as the same kind of node.
		/// </summary>
		protected ArrayList _nodeCollection;

        public ArrayList NodeCollection
        {
            get
            {
                return _nodeCollection;
            }
        }
		
		/// <summary>
		/// Protected, so only subclasses can be created; the base alone has no builder or parser to
		/// use.
		/// </summary>
		protected dmQueryBase()
		{
            _nodeCollection = new ArrayList();

        }


        #region IdmQueryStructure Members

        /// <summary>
        /// Adds a new query structure node to this node
        /// </summary>
        /// <param name="queryStructure"></param>
        /// <returns></returns>
        public virtual bool AddQueryStructure(IdmQueryBase queryStructure)
        {
            // ValidateData throws, rather than returning error, when the parent rejects this child
            // type or the uniqueness rule fails. Callers must expect exceptions as well as a false
            // result.
            ValidationReturnTypes retVal = this.ValidateData(queryStructure, false);
            if (retVal == ValidationReturnTypes.error)
            {
                return false;
            }
            else
            {
                // Only dmQueryBase subclasses carry ValidatePrivateData, so any other IdmQueryBase
                // implementation cannot be added.
                dmQueryBase queryNode = queryStructure as dmQueryBase;
                if (queryNode == null)
                {
                    throw new InvalidCastException();
                }
                // The child checks its own fields before it is stored, so a node that fails its
                // own rules never enters the collection.
                bool ret = queryNode.ValidatePrivateData();
                if (ret)
                {
                    _nodeCollection.Add(queryStructure);
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Replaces the first child of the same runtime type, or adds the node if none exists. For
        /// single-instance types, ValidateData has already required that one exists.
        /// </summary>
        public virtual bool ModifyQueryStructure (IdmQueryBase queryStructure)
        {
            ValidationReturnTypes retVal = this.ValidateData(queryStructure, true);
            if (retVal == ValidationReturnTypes.error)
            {
                return false;
            }
            else
            {
                dmQueryBase queryNode = queryStructure as dmQueryBase;
                if (queryNode == null)
                {
                    throw new InvalidCastException();
                }
                bool ret = queryNode.ValidatePrivateData();
                if (ret)
                {
                    //remove the old node by type name.
                    foreach (IdmQueryBase tempNode in _nodeCollection)
                    {
                        // Only one node is removed. Breaking right after Remove also keeps the
                        // foreach from continuing over a list that has just changed.
                        if (tempNode.GetType().ToString() == queryStructure.GetType().ToString())
                        {
                            //found the node, remove it and add this one
                            _nodeCollection.Remove(tempNode);
                            break;
                        }
                    }
                    //add this node, whether the old node existed or not
                    _nodeCollection.Add(queryStructure);
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Builds the query XML based on the current node
        /// </summary>
        /// <returns></returns>
        public virtual string BuildQueryXML()
        {
            // The builder type comes from the node itself, so a subclass with its own
            // CreateQueryBuilder writes its own element.
            IXMLBuilder queryBuilder;
            if (this.CreateQueryBuilder(out queryBuilder))
            {
                // Returns the whole document as a string, or null if any build step reports
                // failure.
                return queryBuilder.BuildXML(this);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Creates the query structure from the XML
        /// </summary>
        /// <param name="xmlText"></param>
        /// <returns></returns>
        public virtual bool ParseXML(string xmlText)
        {
            IXMLParser queryParser;
            // The parser takes a ref object, so a local copy of this is passed; the parser fills
            // in fields on this same instance.
            object tagetObject = this;
            if (this.CreateXMLParser(out queryParser))
            {
                // False when the XML holds no element, or the root element is not the one this
                // node type expects.
                return queryParser.ParseXML(xmlText, ref tagetObject );
            }
            else
            {
                return false;
            }
        }

        #endregion

        #region dmQueryBase

        /// <summary>
        /// Writes the XML representation of the current node, including its subnodes, to the writer.
        /// </summary>
        /// <param name="xmlw"></param>
        /// <returns></returns>
        internal virtual bool BuildChainedXML(ref XmlTextWriter xmlw)
        {
            // Used by a parent builder to write this node inline into the parent's writer, instead
            // of into a separate document.
            IXMLBuilder queryBuilder;
            if (this.CreateQueryBuilder(out queryBuilder))
            {
                // The downcast assumes every builder returned by CreateQueryBuilder derives from
                // dmQueryBaseXMLBuilder, since only that class has the writer-based overload.
                dmQueryBaseXMLBuilder qryBaseXMLBuilder = queryBuilder as dmQueryBaseXMLBuilder;
                return qryBaseXMLBuilder.BuildXML(ref xmlw, this);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Parses the XML at the current position of the reader into the node and any sub-nodes,
        /// using the XML parser of this node.
        /// </summary>
        /// <param name="xmlr"></param>
        /// <returns></returns>
        internal virtual bool ParseXML (ref XmlTextReader xmlr)
        {
            // Parses starting at the reader's current element and leaves the reader after this
            // node's end, so the parent's loop can carry on from there.
            IXMLParser queryParser;
            object thisObject = this;
            if (CreateXMLParser(out queryParser))
            {
                // Same assumption as the builder: every parser a node creates must derive from
                // dmQueryBaseXMLParser.
                dmQueryBaseXMLParser queryXmlParser = queryParser as dmQueryBaseXMLParser;
                return queryXmlParser.ParseXML(ref xmlr, ref thisObject);
            }
            else
            {
                return false;
            }
        }

         #endregion

        #region Protected Methods

        /// <summary>
        /// Two checks in order: first whether this parent accepts the child type at all, then the
        /// one-instance rule for types that are not multiple. Adding a duplicate, or modifying a
        /// child that is absent, throws.
        /// </summary>
        protected virtual ValidationReturnTypes ValidateData(IdmQueryBase queryStructure, bool modifyRequest)
        {
            // The base ValidateAgainstChildData returns error for every type, so a subclass that
            // accepts no children needs no override.
            ValidationReturnTypes retVal = this.ValidateAgainstChildData(queryStructure, modifyRequest);

            if (retVal == ValidationReturnTypes.error)
            {
                //this structure cannot have the passed in structure as one of its children
                throw new ApplicationException(string.Format("Cannot add structure:{0} to structure:{1}", GetType().ToString(), queryStructure.GetType().ToString()));
            }

            // Types reported as multiple skip the presence check and may be added any number of
            // times.
            if (!this.IsMultipleSubNodeType(queryStructure.GetType().ToString()))
            {
                //check to make sure the current structure does not alreay have this node - if so, it must be a modifiedRequest
                bool present = this.CheckUniqueNodeAlreadyPresent(queryStructure.GetType().ToString());
                if ((present) && (!modifyRequest))
                {
                    throw new ApplicationException(String.Format("The parent node {0} already has the node {1}, and only one instance of this node {2} can be present in the parent",
                        GetType().ToString(), queryStructure.GetType().ToString(), queryStructure.GetType().ToString()));
                }
                if ((!present) && (modifyRequest))
                {
                    throw new ApplicationException(String.Format("The parent node {0} does not contain child {1}, so modify request of {2} failed",
                         GetType().ToString(), queryStructure.GetType().ToString(), queryStructure.GetType().ToString()));
                }
            }
            return retVal;
        }

        /// <summary>
        /// Compares full type names (namespace plus class), matching how GetNode and
        /// ModifyQueryStructure look up children.
        /// </summary>
        protected virtual bool CheckUniqueNodeAlreadyPresent(string typeName)
        {
            foreach (IdmQueryBase qryStruct in _nodeCollection)
            {
                if (qryStruct.GetType().ToString() == typeName)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// By default a node has no fields of its own that need checking.
        /// </summary>
        protected virtual bool ValidatePrivateData()
        {
            return true;
        }

        #endregion

        #region IdmQueryStructure Members

        /// <summary>
        /// Gets the node within the current dmQueryStructure based on the nodeTypeString.
        /// </summary>
        /// <param name="nodeTypeString"></param>
        /// <returns></returns>
        public virtual IdmQueryBase GetNode(string nodeTypeString)
        {
            // Multiple-instance types give null here, even when present; GetNodeList must be used
            // for them.
            if (this.IsMultipleSubNodeType(nodeTypeString))
            {
                //must use GetNodeList for this method
                return null;
            }
            else
            {
                foreach (IdmQueryBase qryStructure in _nodeCollection)
                {
                    if (qryStructure.GetType().ToString() == nodeTypeString)
                    {
                        //found
                        return qryStructure;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Gets the array of IdmQueryStructure children for the specified nodeType.
        /// </summary>
        /// <param name="nodeTypeString"></param>
        /// <returns></returns>
        public virtual IdmQueryBase[] GetNodeList(string nodeTypeString)
        {
            ArrayList myList = new ArrayList();

            // The reverse rule: single-instance types give null here rather than an array with one
            // entry.
            if (!this.IsMultipleSubNodeType(nodeTypeString))
            {
                //must use GetNode for this method
                return null;
            }
            else
            {
                foreach (IdmQueryBase qryStructure in _nodeCollection)
                {
                    if (qryStructure.GetType().ToString() == nodeTypeString)
                    {
                        //found
                        myList.Add(qryStructure);
                    }
                }
                // Gives an empty array, not null, when a multiple type has no children.
                return myList.ToArray(typeof(IdmQueryBase)) as IdmQueryBase[];
            }
        }

        #endregion

        #region virtual methods to be overridden

        /// <summary>
        /// The base builder's steps all throw, so a subclass that builds XML must override this
        /// method.
        /// </summary>
        protected virtual bool CreateQueryBuilder(out IXMLBuilder xmlbuilder)
        {
            xmlbuilder = new dmQueryBaseXMLBuilder();
            if (xmlbuilder != null)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Base nodes cannot be parsed: ParseXML returns false unless a subclass supplies a parser.
        /// </summary>
        protected virtual bool CreateXMLParser(out IXMLParser xmlParser)
        {
            xmlParser = null;
            return false;
        }

        protected virtual ValidationReturnTypes ValidateAgainstChildData(IdmQueryBase queryStructure, bool modifyRequest)
        {
            return ValidationReturnTypes.error;
        }

        protected virtual bool IsMultipleSubNodeType(string nodeTypeString)
        {
            return false;
        }

        #endregion

        /// <summary>
        /// Builders call this when an expected child is absent. Every subclass that a builder asks
        /// must override it, or the call throws.
        /// </summary>
        internal virtual bool IsOptionalSubNode(Type nodeType)
        {
            throw new ApplicationException("IsOptionalNode not overridden in the child class");
        }
	}
}
