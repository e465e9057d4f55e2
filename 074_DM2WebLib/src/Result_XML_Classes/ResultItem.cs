using System;

namespace DM2WebLib.Result_XML_Classes
{
    /// <summary>
    /// One found item and its file details. Tags, AppTypeSpecific and Security may hang under it as
    /// child structures.
    /// </summary>
    [Serializable]
    public class ResultItem : dmResultBase
	{
		#region private members

        /// <summary>
		/// <ydoc importance="HIGH">
		/// Native file path of the file.
		/// </ydoc>
		/// </summary>
		private string _filePath;
        private string _folderPath;
        private string _fileName;

        /// <summary>
		/// <ydoc importance="HIGH">
		/// The application type of the ResultItem
		/// </ydoc>
		/// </summary>
		private int _appType;
        /// <summary>
		/// <ydoc importance="HIGH">
		/// The application id of the ResultItem
		/// </ydoc>
		/// </summary>
		private int _appId;
        /// <summary>
		/// <ydoc importance="HIGH">
		/// The commcell number of the ResultItem
		/// </ydoc>
		/// </summary>
		private int _commcellNo;
        /// <summary>
		/// <ydoc importance="HIGH">
		/// client id to which the ResultItem belongs
		/// </ydoc>
		/// </summary>
		private int _clientId;
		/// <summary>
		/// <ydoc importance="HIGH">
		/// Error in collecting data from source path.
		/// </ydoc>
		/// </summary>
		private string _pushError;
        /// <summary>
		/// <ydoc importance="HIGH">
		/// size in kb of the file. for links it should be 0
		/// </ydoc>
		/// </summary>
		private double _sizeKB;
		private long _sizeinBytes;

		/// <summary>
		/// <ydoc importance="HIGH">
		/// Modified date of the file.
		/// </ydoc>
		/// </summary>
		private DateTime _modifiedTime;

        /// <summary>
		/// <ydoc importance="HIGH">
		/// source job id of the file.
		/// </ydoc>
		/// </summary>
		private UInt64 _jobId;
        /// <summary>
		/// <ydoc importance="HIGH">
		/// source common file job id of the file.
		/// </ydoc>
		/// </summary>
		private UInt64 _ciJobId;
        /// <summary>
		/// <ydoc importance="HIGH">
		/// backup time of the file.
		/// </ydoc>
		/// </summary>
		private DateTime _backupTime;
        /// <summary>
		/// <ydoc importance="HIGH">
		/// archive file id or ddb id of the file.
		/// </ydoc>
		/// </summary>
		private UInt64 _aFileId;
        /// <summary>
		/// <ydoc importance="HIGH">
		/// offset of content in the archive file/ddb
		/// </ydoc>
		/// </summary>
		private UInt64 _aFileOffset;
        /// <summary>
		/// <ydoc importance="HIGH">
		/// length of content in the archive file/ddb
		/// </ydoc>
		/// </summary>
		private UInt64 _aFileLength;

        /// <summary>
		/// <ydoc importance="HIGH">
		/// dynTeaser for the content in UTF8 encoding.
		/// </ydoc>
		/// </summary>
		private string _dynTeaser;

		private double _rank;
        private string _resultItemId;

        /// <summary>
		/// <ydoc importance="HIGH">
		/// mimeType in UTF8 encoding.
		/// </ydoc>
		/// </summary>
		private string _mimeType;

        /// <summary>
		/// <ydoc importance="HIGH">
		/// viewSourceURL in UTF8 encoding.
		/// </ydoc>
		/// </summary>
		private string _viewSourceURL;

        /// <summary>
		/// <ydoc importance="HIGH">
		/// contentId will store sha value for document.
		/// </ydoc>
		/// </summary>
		private string _contentId;

		private string _userComments;

        /// <summary>
		/// <ydoc importance="HIGH">
		/// File Attributes.
		/// </ydoc>
		/// </summary>
		private int _attribute;

        /// <summary>
		/// <ydoc importance="HIGH">
		/// Item Attributes.
		/// </ydoc>
		/// </summary>
		private int _itemAttribute;

        /// <summary>
		/// <ydoc importance="HIGH">
		/// List Of Tags, comma separated
		/// </ydoc>
		/// </summary>
		private string _tagListCommaSep;

		#endregion

		#region public properties
		public string FilePath
		{
			set
            {
                _filePath = value;

                int pos = 0;
                
                if (_filePath.Length > 0 && _filePath.ToCharArray()[0] == '/')
                {
                    pos = _filePath.LastIndexOf('/');                    
                    _folderPath = _filePath.Substring(0, pos == -1 ? 0 : pos);
                    _fileName = _filePath.Substring(pos == -1 ? 0 : pos + 1);                
                }
                else
                {
                    int httpPos = _filePath.LastIndexOf("HTTP://", _filePath.Length - 1, _filePath.Length, 
                                                        StringComparison.OrdinalIgnoreCase);
                    
                    if (httpPos == -1)
                    {                        
                        pos = _filePath.LastIndexOf('\\');
                        _folderPath = _filePath.Substring(0, pos == -1 ? 0 : pos);
                        _fileName = _filePath.Substring(pos == -1 ? 0 : pos + 1);
                    }
                    else
                    {
                        // 'http:' file paths get an empty folder path.
                        _folderPath = "";
                        _fileName = _filePath.Substring(httpPos);
                    }
                }
            }
			get
            {
                // For SharePoint-type items the getter returns only the file name, so FilePath can
                // read back differently from what was set.
                if(Utilities.isSharePointTypeIDA(_appType))
                {
                    return _fileName;
                }

                return _filePath;
            }
		}

        public string FolderPath
        {
            set
            {
                _folderPath = value;
            }
            get
            {
                return _folderPath;
            }
        }

        public string FileName
        {
            set
            {
                _fileName = value;
            }
            get
            {
                // For SharePoint-type items only the last segment is returned: after the last
                // backslash, or failing that after the last '/'. For example, "sites\docs\a.doc"
                // gives "a.doc".
                if(Utilities.isSharePointTypeIDA(_appType))
                {
                    int slashPos = _fileName.LastIndexOf('\\');
                    if(slashPos == -1)
                    {
                        slashPos = _fileName.LastIndexOf('/');
                        if(slashPos == -1) return _fileName;
                        return _fileName.Substring(slashPos + 1);
                    }
                    return _fileName.Substring(slashPos + 1);
                }

                return _fileName;
            }            
        }

        /// <summary>
		/// <ydoc importance="HIGH">
		/// Application Type of the result item.
		/// </ydoc>
		/// </summary>
		public int AppType
		{
			set{_appType = value;}
			get{return _appType;}
		}

        /// <summary>
		/// <ydoc importance="HIGH">
		/// Application Id of the result item.
		/// </ydoc>
		/// </summary>
		public int AppId
		{
			set{_appId = value;}
			get{return _appId;}
		}

        /// <summary>
		/// <ydoc importance="HIGH">
		/// Commcell number of the result item.
		/// </ydoc>
		/// </summary>
		public int CommCellNo
		{
			set{_commcellNo = value;}
			get{return _commcellNo;}
		}

        /// <summary>
		/// <ydoc importance="HIGH">
		/// Client Id to which the result item belongs.
		/// </ydoc>
		/// </summary>
		public int ClientId
		{
			set{_clientId = value;}
			get{return _clientId;}
		}

        /// <summary>
		/// <ydoc importance="HIGH">
		/// Push error during collect. if any error encountered in this process.
		/// </ydoc>
		/// </summary>
		public string PushError
		{
			set{_pushError = value;}
			get{return _pushError;}
		}

		/// <summary>
		/// <ydoc importance="HIGH">
		/// Size in KB. will always store valid value, even if there is error in collecting content.
		/// </ydoc>
		/// </summary>
		public double SizeinKB
		{
			set{_sizeKB = value;}
			get{return _sizeKB;}
		}

		/// <summary>
		/// <ydoc importance="HIGH">
		/// Size in Bytes. will always store valid value, even if there is error in collecting content.
		/// </ydoc>
		/// </summary>
		public long SizeinBytes
		{
			// Setting bytes also sets SizeinKB to the whole number of kilobytes, with the
			// remainder dropped: 2047 bytes gives 1, and 1023 gives 0.
			set
            {
                _sizeinBytes = value;
                long kb = _sizeinBytes / 1024;
                _sizeKB = Double.Parse(kb.ToString(), System.Globalization.NumberStyles.Number);
            }
			get{return _sizeinBytes;}
		}

        /// <summary>
		/// <ydoc importance="HIGH">
		/// File's last modified time.
		/// </ydoc>
		/// </summary>
		public DateTime ModifiedTime
		{
			set{_modifiedTime = value;}
			get{return _modifiedTime;}
		}

		/// <summary>
		/// <ydoc importance="HIGH">
		/// Job Id in which the file was backedup.
		/// </ydoc>
		/// </summary>
		public UInt64 JobId
		{
			set{_jobId = value;}
			get{return _jobId;}
		}

		/// <summary>
		/// <ydoc importance="HIGH">
		/// Source Client job id in which the file was backedup. if 0, ignore, else both should be 0.
		/// </ydoc>
		/// </summary>
		public UInt64 CIJobId
		{
			set{_ciJobId = value;}
			get{return _ciJobId;}
		}

		/// <summary>
		/// <ydoc importance="HIGH">
		/// Backup time of the file in which the current client job completed.
		/// </ydoc>
		/// </summary>
		public DateTime BackupTime
		{
			set{_backupTime = value;}
			get{return _backupTime;}
		}

		/// <summary>
		/// <ydoc importance="HIGH">
		/// Archive File Id if any, of the file in the client, in case the file was compressed.
		/// </ydoc>
		/// </summary>
		public UInt64 AFileId
		{
			set{_aFileId = value;}
			get{return _aFileId;}
		}

		/// <summary>
		/// <ydoc importance="HIGH">
		/// while accessing file when it is compressed, the offset in the file, where the file begins, if archive type.
		/// </ydoc>
		/// </summary>
		public UInt64 AFileOffset
		{
			set{_aFileOffset = value;}
			get{return _aFileOffset;}
		}

        /// <summary>
		/// <ydoc importance="HIGH">
		/// while accessing file when it is compressed, the length of the file, if archive type.
		/// </ydoc>
		/// </summary>
		public UInt64 AFileLength
		{
			set{_aFileLength = value;}
			get{return _aFileLength;}
		}

        /// <summary>
		/// <ydoc importance="HIGH">
		/// Dynamic Body Teaser of the file, in UTF encoding.
		/// </ydoc>
		/// </summary>
		public string DynTeaser
		{
			set{_dynTeaser = value;}
			// Never returns null, so callers can use Length without a null check.
			get{return (_dynTeaser == null) ? String.Empty : _dynTeaser;}
		}

        /// <summary>
		/// <ydoc importance="HIGH">
		/// Rank of the file relative to the query.
		/// </ydoc>
		/// </summary>
		public double Rank
		{
			set{_rank = value;}
			get{return _rank;}
		}
	
        /// <summary>
		/// <ydoc importance="HIGH">
		/// Property for the mime type of the result item.
		/// </ydoc>
		/// </summary>
		public string MIMEType
		{
			set{_mimeType = value;}
			get
            {
                return _mimeType;
            }
		}

        /// <summary>
		/// <ydoc importance="HIGH">
		/// Property for the local view source URL for Sharepoint IDA.
		/// </ydoc>
		/// </summary>
		public string ViewSourceURL
		{
			set{_viewSourceURL = value;}
			get{return _viewSourceURL;}
		}

        /// <summary>
		/// <ydoc importance="HIGH">
		/// Property for the identifier of the result item.
		/// </ydoc>
		/// </summary>
		public string ResultItemID
		{
			set{_resultItemId = value;}
			get
            {
                return _resultItemId;
            }
		}

        /// <summary>
		/// <ydoc importance="HIGH">
		/// Property for user comments against the result item.
		/// </ydoc>
		/// </summary>
		public string Comments
		{
			set{_userComments = value;}
			get{return _userComments;}
		}

		/// <summary>
		/// <ydoc importance="HIGH">
		/// Property to store the list of tags, comma separated.
		/// </ydoc>
		/// </summary>
		public string ListOfTagsCommaSeparated
		{
			set{_tagListCommaSep = value;}
			get{return _tagListCommaSep;}
		}

		/// <summary>
		/// <ydoc importance="HIGH">
		/// Property that stores attributes of the file itself, a large integer which has to be parsed to get actual attributes.
		/// </ydoc>
		/// </summary>
		public int Attribute
		{
			set{_attribute = value;}
			get{return _attribute;}
		}

		/// <summary>
		/// <ydoc importance="HIGH">
		/// Property that stores item attributes of the file itself, a large integer which has to be parsed to get actual attributes.
		/// </ydoc>
		/// </summary>
		public int ItemAttribute
		{
			set{_itemAttribute = value;}
			get{return _itemAttribute;}
		}

		/// <summary>
		/// <ydoc importance="HIGH">
		/// Property to store content identifier value against the file.
		/// </ydoc>
		/// </summary>
		public string ContentId
		{
			set{_contentId = value;}
			get{return _contentId;}
		}

		#endregion

		#region Constructor & Destructor
		/// <summary>
		/// The file path starts as null, so ValidatePrivateData rejects an item that was never
		/// given a path, unless it is email-type.
		/// </summary>
		public ResultItem()
		{
			_filePath = null;
			_appType = 0;
			_appId = 0;
			_commcellNo = 0;
			_clientId = 0;
			_pushError = "";
			_sizeKB = 0;
			_jobId = 0;
			_ciJobId = 0;
			_aFileId = 0;
			_aFileOffset = 0;
			_aFileLength = 0;
			_dynTeaser = null;
			_rank = 0;
			_resultItemId = String.Empty;
			_userComments = String.Empty;
			_attribute = 0;
			_itemAttribute = 0;
			_viewSourceURL = string.Empty;
			_contentId = string.Empty;
			_tagListCommaSep = string.Empty;
		}
		#endregion

		#region Overridden abstract methods for xml building

		protected override bool CreateXMLBuilder(out IXMLBuilder xmlbuilder)
		{
			xmlbuilder = new ResultItemXMLBuilder();
			if(xmlbuilder == null)
			{
				return false;
			}
			return true;
		}

		protected override bool CreateXMLParser(out IXMLParser xmlParser)
		{
			xmlParser =  new ResultItemXMLParser();
			return true;
		}

        protected override bool ValidatePrivateData()
        {
            // Email-type items may have no path. A null path is replaced with an empty string, so
            // they always pass.
            if(Utilities.isEmailTypeIDA(_appType))
            {
                if(_filePath == null)
                {
                    _filePath = string.Empty;
                }
                return true;
            }
            if(_filePath == null)
            {
                return false;
            }
            return true;
        }
		/// <summary>
		/// Only Tags, AppTypeSpecific and Security are accepted as children. Any other child type
		/// is reported as an error.
		/// </summary>
		protected override ValidationReturnTypes ValidateAgainstChildData(IdmResultSetBase resultStructure, bool modifyRequest)
		{
			string resultSetType = resultStructure.GetType().ToString();
			if(resultSetType == typeof(AppTypeSpecific).ToString())
			{
				return ValidationReturnTypes.acceptable;
			}
			else if (resultSetType == typeof(Security).ToString())
			{
				return ValidationReturnTypes.acceptable;
			}
			else if (resultSetType == typeof(Tags).ToString())
			{
				return ValidationReturnTypes.acceptable;
			}
			return ValidationReturnTypes.error;
		}

		#endregion

		#region Overridden abstract methods for xml parsing

		/// <summary>
		/// Every child type counts as optional, including types not named here.
		/// </summary>
		internal override bool IsOptionalSubNode(Type nodeType)
		{
			if(nodeType.ToString().Equals(typeof(AppTypeSpecific).ToString(), StringComparison.InvariantCultureIgnoreCase))
			{
				return true;
			}
			if(nodeType.ToString().Equals(typeof(Security).ToString(), StringComparison.InvariantCultureIgnoreCase))
			{
				return true;
			}
			return true;
		}

		#endregion
	}
}
