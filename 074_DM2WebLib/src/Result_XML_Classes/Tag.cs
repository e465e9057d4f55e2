/*
 * Holds one tag as a tag ID and user ID pair and ties it to the tag builder and parser; any values
 * pass validation and no child structure is accepted.
 */
using System;

namespace DM2WebLib.Result_XML_Classes
{
	/// <summary>
	/// Summary description for Tag.
	/// </summary>
    [Serializable]
	public class Tag : dmResultBase
	{
		string _tagID;
		string _userID;

		public string TagID
		{
			get { return _tagID;}
			set { _tagID = value; }
		}

		public string UserID
		{
			get {return _userID;}
			set { _userID = value; }
		}

		

		protected override bool CreateXMLBuilder(out IXMLBuilder xmlbuilder)
		{
			xmlbuilder = new TagXMLBuilder();
			if(xmlbuilder == null)
				return false;

			return true;
		}
		protected override bool CreateXMLParser(out IXMLParser xmlParser)
		{
			xmlParser = new TagXMLParser();
			return true;
		}
		protected override bool ValidatePrivateData()
		{
			// Always valid, even when both IDs are null.
			return true;
		}
        protected override ValidationReturnTypes ValidateAgainstChildData(IdmResultSetBase resultStructure, bool modifyRequest)
		{
			// A tag rejects a child structure of any type.
			return ValidationReturnTypes.error;
		}
        internal override bool IsOptionalSubNode(Type nodeType)
        {
            // Reports every sub node type as optional.
            return true;
        }

	}
}
