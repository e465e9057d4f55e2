using System;
using System.Collections;
using System.Collections.Generic;

namespace DM2WebLib.Query_XML_Classes
{
    /// <summary>
    /// Query node for one application type: an id written as an attribute, and a list of subclient
    /// ids with no duplicates, written as child elements.
    /// </summary>
    public class AppTypeAdmin : dmQueryBase
    {

        #region members

        private uint _id;
        /// <summary>
        /// Keeps insertion order, which is the order the subclient elements are written in.
        /// </summary>
        private ArrayList    _subclientList;

        #endregion members

        #region properties

        public uint AppTypeID
        {
            get { return _id; }
            set { _id = value; }
        }

        public uint[] SubclientList
        {
            // Returns a new array copy each time, so changing the result does not change the node.
            get { return _subclientList.ToArray(typeof(uint)) as uint[]; }
        }

        #endregion properties

        #region public methods


        public AppTypeAdmin()
        {
            _subclientList = new ArrayList();
        }


        /// <summary>
        /// This method inserts a single item into a list, but if the item is already present
        /// in the list, it returns false, otherwise it returns true.
        /// </summary>
        /// <param name="itemList">List to insert item into</param>
        /// <param name="item">item to insert into list</param>
        /// <returns>true if the item is successfully added to the list, false otherwise</returns>
        private bool Insert(ref ArrayList itemList, uint item)
        {
            bool found = false;

            foreach (uint listItem in itemList)
            {
                // Entries equal to 0 are skipped in the duplicate check.
                if (listItem == 0) continue;
                // Equality of uint values; for example with list {5, 7}, inserting 7 returns false
                // and inserting 9 appends it.
                found = (listItem.Equals( item ) );
                if (found) break;
            }
            if (found)
            {
                return false;
            }
            else
            {
                itemList.Add(item);
                return true;
            }
        }

        /// <summary>
        /// this method inserts a subclient id in the list. it will fail if you try to insert
        /// an id which has already been inserted. if this happens
        /// it will have no effect at all and return false.
        /// </summary>
        /// <param name="subClientId">subclient id to be inserted</param>
        /// <returns>true if insert is successful.</returns>
        public bool InsertSubclient(uint subClientId  )
        {
            // Rejected duplicates leave the list as it was.
            return Insert(ref _subclientList, subClientId);
        }


        #endregion

        #region Protected Methods

        protected override ValidationReturnTypes ValidateAgainstChildData(IdmQueryBase queryStructure, bool modifyRequest)
        {
            if (queryStructure.GetType().ToString() == typeof(AppTypeAdmin).ToString())
                return ValidationReturnTypes.error;// because app types admin cannot be part of this object
            return ValidationReturnTypes.error;
        }

        protected override bool CreateQueryBuilder(out IXMLBuilder xmlbuilder)
        {
            xmlbuilder = new AppTypeAdminXMLBuilder();
            if (xmlbuilder != null)
                return true;
            else
                return false;
        }

        protected override bool CreateXMLParser(out IXMLParser xmlParser)
        {
            xmlParser = new AppTypeAdminXMLParser();
            if (xmlParser != null)
                return true;
            else
                return false;
        }

        /// <summary>
        /// An id of 0 means unset. Such a node is refused by AddQueryStructure and
        /// ModifyQueryStructure on any parent.
        /// </summary>
        protected override bool ValidatePrivateData()
        {
            if (_id == 0)
            {
                return false;
            }
            return true;
        }
        protected override bool IsMultipleSubNodeType(string nodeTypeString)
        {
            return false;
        }

        #endregion

        /// <summary>
        /// Reports AppTypeAdmin as optional when a builder asks about it.
        /// </summary>
        internal override bool IsOptionalSubNode(Type nodeType)
        {
            if (nodeType.ToString() == typeof(AppTypeAdmin).ToString())
                return true;
            return false;
        }
    }
}
