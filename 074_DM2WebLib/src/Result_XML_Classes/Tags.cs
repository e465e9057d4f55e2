/*
 * Holds a list of Tag children. Its hooks accept only Tag as a child and mark it as optional and
 * repeatable. AddTagNodeFromUserTagString builds a Tag from a "user/tag" string. The matching
 * builder and parser write and read the list as a "tags" element.
 */
using System;

namespace DM2WebLib.Result_XML_Classes
{
	/// <summary>
	/// Summary description for Tags.
	/// </summary>
    [Serializable]
    public class Tags : dmResultBase
	{
		public Tags()
		{}

		protected override bool CreateXMLBuilder(out IXMLBuilder xmlbuilder)
		{
			xmlbuilder = new TagsXMLBuilder();
			if(xmlbuilder == null)
				return false;

			return true;
		}
		protected override bool CreateXMLParser(out IXMLParser xmlParser)
		{
			xmlParser = new TagsXMLParser();
			return true;
		}
		protected override bool ValidatePrivateData()
		{
			return true;
		}
		
		protected override ValidationReturnTypes ValidateAgainstChildData(IdmResultSetBase resultStructure, bool modifyRequest)
		{
			// Only a Tag child is acceptable; a structure of any other type is an error.
			if (resultStructure.GetType().ToString() == typeof(Tag).ToString())
				return ValidationReturnTypes.acceptable;
			else
				return ValidationReturnTypes.error;
		}
        internal override bool IsOptionalSubNode(Type nodeType)
        {
            // Tag is the only optional child type; the builder relies on this when a Tags node has
            // no Tag children.
            if (nodeType == typeof(Tag))
                return true;
            return false;
        }
        protected override bool IsMultipleSubNodeType(string nodeTypeString)
        {
            // Tag may appear many times under one Tags node; no other type name is repeatable.
            if (nodeTypeString == typeof(Tag).ToString())
                return true;
            return false;
        }

        protected override bool CheckUniqueNodeAlreadyPresent(string typeName)
        {
            // Returns false for the Tag type name and true for any other name, in line with Tag
            // being the only repeatable child.
            if (typeof(Tag).ToString() == typeName.ToString())
                return false;
            return true;
        }
        
        public bool AddTagNodeFromUserTagString(string usertagpair) {
            bool bSuccess = false;
            // Splitting on slashes and dropping empty pieces requires exactly two non-empty parts.
            // "u1/t1" and "/u1//t1/" both give user "u1" and tag "t1", while "u1/t1/x" or "u1" add
            // nothing and return false. A null string throws.
            string[] usertagPairSplits = usertagpair.Split("/".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            if (usertagPairSplits.Length == 2)
            {
                Tag tag = new Tag();
                tag.UserID = usertagPairSplits[0];
                tag.TagID = usertagPairSplits[1];
                AddResultStructure(tag);
                bSuccess = true;
            }
            return bSuccess;
        }
	}
}
