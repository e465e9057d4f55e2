using System;
using System.Collections;
using System.Xml;
namespace DM2WebLib.Result_XML_Classes
{
    /// <summary>
	/// This base class is a base class/object for all the DM2 Result XML classes. This base class provides the
	/// framework on which the concrete object like Event viiewr will be built
	/// </summary>


	[Serializable]
	public class dmResultBase :IdmResultSetBase
	{
		/// <summary>
		/// Holds the child nodes in the order they were added. Lookups compare full type names.
		/// </summary>
		protected ArrayList _nodeCollection;

		protected dmResultBase()
		{
			_nodeCollection = new ArrayList();

		}

		/// <summary>
		/// addResultStructure will add an object of the type IdmResultsetBase
		/// </summary>
		/// <param name="resultSetStructure"></param>
		/// <returns></returns>
		public bool AddResultStructure(IdmResultSetBase resultSetStructure)
		{
			// Validation runs before the cast, so type rules set by derived classes apply first.
			ValidationReturnTypes res = ValidateData(resultSetStructure, false);
			if (res == ValidationReturnTypes.error)
				return false;

			/// Validation of the data at the class object level for all the classes which will be derived from this class 
			dmResultBase iEH = resultSetStructure as dmResultBase;
			if (iEH == null)
			{
                // Only dmResultBase children can be stored, because private validation is called
                // on the child.
                throw new InvalidCastException();
			}
			bool bRes = iEH.ValidatePrivateData();
			if (!bRes)
			{
				return false;
			}
			_nodeCollection.Add(resultSetStructure);
			return true;
		}
        /// <summary>
        /// Returns the first child whose type name matches. Types that allow multiple children
        /// always return null, and callers should use GetNodeList for those.
        /// </summary>
        public virtual IdmResultSetBase GetNode(string nodeTypeString)
        {
            ///If type is for a collection JIT
            if (IsMultipleSubNodeType(nodeTypeString))
                return null;

            foreach (IdmResultSetBase obj in _nodeCollection)
            {

                if (obj.GetType().ToString() == nodeTypeString)
                    return obj;
            }
            return null;

        }
        /// <summary>
        /// Returns null for single-node types and an empty array when none are present.
        /// </summary>
        public virtual IdmResultSetBase[] GetNodeList(string nodeTypeString)
        {
            /// This is to manage the array list and convert it
            /// to an array for the class

            ArrayList Coll = new ArrayList();

            //If type is for a single JIT
            if (!IsMultipleSubNodeType(nodeTypeString))
                return null;


            foreach (IdmResultSetBase obj in _nodeCollection)
            {

                if (obj.GetType().ToString() == nodeTypeString)
                    Coll.Add(obj);
            }

            return Coll.ToArray(typeof(IdmResultSetBase)) as IdmResultSetBase[];

        }

		/// <summary>
		/// This is the root level Validate method for calling the type specific, derived classes data validation mehtods
		/// </summary>
		/// <param name="resultStructure"></param>
		/// <returns></returns>
		protected virtual ValidationReturnTypes ValidateData(IdmResultSetBase resultStructure, bool modifyRequest)
		{
			
            /// Validation of the data at the class object level for all the classes which will be derived from this class 
			ValidationReturnTypes res = ValidateAgainstChildData(resultStructure,modifyRequest);
			if (res == ValidationReturnTypes.error)
				return res;
			
            /// Check if we are not trying to add another object of type request when we already have one added to the 
			/// same object. This will not allw 2 JIT objects in one reqeustshell also. 
			bool bRes = CheckUniqueNodeAlreadyPresent(resultStructure.GetType().ToString());
            // An add fails if a node of that type already exists, and a modify fails if none
            // exists. This applies even to types that allow multiple nodes.
            if (bRes && !modifyRequest)
                return ValidationReturnTypes.error;

            if (!bRes && modifyRequest)
                return ValidationReturnTypes.error;

			return res;
		}


        /// <summary>
		/// This method verify if there is a node of the type present in the the base class object
		/// if yes return true, else returns false. This method can be revoked by the derived classes if required
		/// </summary>
		/// <param name="typeName"></param>
		/// <returns></returns>
		protected virtual bool CheckUniqueNodeAlreadyPresent(string typeName)
		{
			foreach (IdmResultSetBase obj in _nodeCollection)
			{

				if (obj.GetType().ToString() == typeName)
					return true;
			}
			return false;
				
		}

        #region XMLTreatment
        public virtual string BuildXML()
        {
            IXMLBuilder xmlBuilder = null;
            if (CreateXMLBuilder(out xmlBuilder))
            {
                return xmlBuilder.BuildXML(this); 
            }
            else
            {
                return null;
            }
        }
        
         internal virtual bool  BuildChainedXML(ref XmlTextWriter xmlw)
        {
            IXMLBuilder xmlBuilder = null;
            if (CreateXMLBuilder(out xmlBuilder))
            {
                dmResultBaseXMLBuilder obj = xmlBuilder as dmResultBaseXMLBuilder;
                // This assumes the builder derives from dmResultBaseXMLBuilder; otherwise obj is
                // null and the call throws.
                return  obj.BuildXML(ref  xmlw, this); 
            }
            else
            {
                return false;
            }
        }


        public virtual bool ParseXML(string xmlText)
        {
            IXMLParser xmlParser = null;
            object obj = this;
            if (CreateXMLParser(out xmlParser))
            {
                return xmlParser.ParseXML(xmlText, ref obj);
            }
            else
            {
                return false;
            }
        }
        
          internal virtual bool ParseXML(ref XmlTextReader xmlr)
        {
            IXMLParser xmlParser = null;
            object obj = this;
            if (CreateXMLParser(out xmlParser))
            {
                // pObj is null if the parser is not a dmResultBaseXMLParser.
                dmResultBaseXMLParser pObj = xmlParser as dmResultBaseXMLParser;    
                return pObj.ParseXML(ref  xmlr, ref obj);
            }
            else
            {
                return false;
            }
        }
        #endregion

        #region abstract/virtual methods
        protected virtual bool CreateXMLBuilder(out IXMLBuilder xmlbuilder)
		{
			xmlbuilder = new dmResultBaseXMLBuilder();
			if (xmlbuilder != null)
				return true;
			else
				return false;
		}

        /// <summary>
		/// This method should be overriden by the specific derived objects to 
		/// create the delevated XML instanatiating and building the XML builder object
        /// The default behaviour for the base object is not to build XML object and send back NULL output with default
        /// base behaviour
		/// </summary>
		/// <param name="xmlbuilder"></param>
		/// <returns></returns>
		protected virtual bool CreateXMLParser(out IXMLParser xmlParser)
        {
            // The base type has no parser, so parsing fails unless a derived class overrides this
            // method.
            xmlParser = null;
            return false;
        }

		/// <summary>
		/// This method should be overriden by the derived classes to parse out the data from the 
		/// XML string and create and validate the data in the respective object. This acts as a 
		///delegation point for the XML parsing
		/// </summary>
		/// <returns></returns>
		protected virtual bool ValidatePrivateData()
		{
			return true;
		}
		/// <summary>
		/// This is an abstract specification to the derived class to implement their own validation of the
		/// data and returns either error , acceptible or good data validation returns.
		/// This is use during the add data to validate if data added is correct or not
		/// This methiod should be overriden by the derived classes to handle their own specific behaviour requirements
		/// </summary>
		/// <param name="resultStructure"></param>
		/// <returns></returns>

		protected virtual ValidationReturnTypes ValidateAgainstChildData(IdmResultSetBase resultStructure, bool modifyRequest)
		{
		
			// The base type accepts no children; derived classes must allow each child type they
			// expect.
			return ValidationReturnTypes.error;

		}

		#endregion
		#region method virtuals
		/// <summary>
		/// This is an abstract specification to the derived class to implement their own test method which 
		/// determibes that the object is capable of saving a multiple values for one object, 
		/// This is specifically applicable for the object in which single xml can come with multipe objects of the 
		/// same type, which require a implementation of retriveing a collection/aggregation of the object in the base class
		/// </summary>
		/// <param name="resultStructure"></param>
		/// <returns></returns>
		protected virtual bool IsMultipleSubNodeType(string nodeTypeString)
		{
			return false;
		}
        /// <summary>
        /// If there can be no nodes of that forma a XML Parent where the node is of this type
        /// </summary>
        /// <param name="nodeType"></param>
        /// <returns></returns>
        internal virtual bool IsOptionalSubNode(Type nodeType)
        {
            return false;
        }
		#endregion  
	}



    /// <summary>
    /// The only child it accepts is EMail.
    /// </summary>
    [Serializable]
    public class AppTypeSpecific : dmResultBase
    {
        #region Overriden APIs from the base class

        /// <summary>
        /// This method should be overriden by the specific derived objects to create the delegated 
        /// XML instanatiating and building the XML builder object
        /// </summary>
        /// <param name="xmlbuilder"></param>
        /// <returns></returns>
        protected override bool CreateXMLBuilder(out IXMLBuilder xmlbuilder)
        {
            xmlbuilder = new AppTypeSpecificXMLBuilder();
            if (xmlbuilder != null)
                return true;
            else
                return false;
        }
        /// <summary>
        /// This method should be overriden by the derived classes to parse out the data from the XML string
        /// and create and validate the data in the respective object. THis acts as a delegation point for the XMl parsing
        /// </summary>
        /// <returns></returns>
        /// 
        protected override bool CreateXMLParser(out IXMLParser xmlParser)
        {
            xmlParser = new AppTypeSpecificXMLParser();
            // Always succeeds.
            return true;
        }
        /// <summary>
        /// This is the overriden version of the ValidatePrivateData object to override the
        /// validation of the data in the private data memebers which are private to this class
        /// </summary>
        /// <returns></returns>
        ///

        protected override bool ValidatePrivateData()
        {
            return true;
        }
        /// <summary>
        /// Overriden Method provides the ability to check for the type of the child node in the base class
        /// This part of test is delegated to the derived classes to enable more focus behaviour
        /// </summary>
        /// <param name="resultStructure"></param>
        /// <returns></returns>
        protected override ValidationReturnTypes ValidateAgainstChildData(IdmResultSetBase resultStructure, bool modifyRequest)
        {
            if (resultStructure.GetType().ToString() == typeof(EMail).ToString())
                return ValidationReturnTypes.acceptable;
            return ValidationReturnTypes.error;
        }
        /// <summary>
        /// Tells if there is no mandatory node which can fit in as 
        /// a child of the parent where this node will fit in 
        /// </summary>
        /// <param name="nodeType"></param>
        /// <returns></returns>
        internal override bool IsOptionalSubNode(Type nodeType)
        {
            // EMail is the one mandatory child; every other type counts as optional.
            if (nodeType == typeof(EMail))
            {

                return false;

            }

            return true;
        }
        #endregion
    }
}
