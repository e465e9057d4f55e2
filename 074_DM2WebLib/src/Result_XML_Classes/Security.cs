/*
 * Holds the file owner of a result and ties it to the security builder and parser; it is valid
 * only once an owner is set and it accepts no child structures.
 */
using System;

namespace DM2WebLib.Result_XML_Classes
{
	/// <summary>
	/// Summary description for Security.
	/// </summary>
    [Serializable]
	public class Security: dmResultBase
	{
		private string _fileOwner;

		public string FileOwner
		{
			get { return _fileOwner; }
			set { _fileOwner = value; }
		}

		public Security()
		{
			// The owner starts null, so ValidatePrivateData fails until a parser or caller sets
			// it.
			_fileOwner = null;
		}

		protected override bool CreateXMLBuilder(out IXMLBuilder xmlbuilder)
		{
			xmlbuilder = new SecurityXMLBuilder();
			if (xmlbuilder == null)
				return false;

			return true;
		}
		protected override bool CreateXMLParser(out IXMLParser xmlParser)
		{
			xmlParser = new SecurityXMLParser();
			return true;
		}
		protected override bool ValidatePrivateData()
		{
			if(_fileOwner == null)
				return false;
			return true;
		}
        protected override ValidationReturnTypes ValidateAgainstChildData(IdmResultSetBase resultStructure, bool modifyRequest)
		{
			// A security node rejects a child structure of any type.
			return ValidationReturnTypes.error;
		}
        internal override bool IsOptionalSubNode(Type nodeType)
        {
            // Reports every sub node type as optional.
            return true;
        }
	}
}
