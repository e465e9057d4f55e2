using System;

namespace SP2K3DocServer
{
    /// <summary>List type codes kept in m_currentListType and in the backed-up metadata (the values of CVConstants.k*).</summary>
    public enum GenericListTypes
    {
        DOC_LIBRARY = 0,
        PICTURE_LIBRARY = 1,
        XMLFORM = 3,
        LIST = 4,
        WIKIPAGELIB = 119,
        DATACONNECTION_LIBRARY = 130,
        AREA_DOCUMENT_LIBRARY = 200,
        HOMEPAGE_LIBRARY = 212,
        REPORT_LIBRARY = 433,
        PAGES_LIBRARY = 850,
        KNOWLEDGE_BASE = 1010,
        TRANSLATION_MANAGEMENT_LIBRARY = 1300,
        SLIDE_LIBRARY = 2100
    }

    /// <summary>Kind of the list whose metadata file is restored.</summary>
    public enum METADATA_TYPE
    {
        DOCUMENT_LIBRARY = 0,
        PICTURE_LIBRARY = 1,
        XMLFORM_LIBRARY = 3,
        OTHER = 4
    }

    /// <summary>Part of a "name&lt;sep&gt;title" folder path that GetFolderNameOrTitleFromPath returns.</summary>
    public enum METADATA_PATH_TYPE
    {
        FOLDER_NAME = 100,
        DISPLAY_NAME = 101
    }

    public enum FOLDERTITLEORNAME
    {
        FOLDER_NAME = 100,
        FOLDER_TITLE = 101
    }

    public enum FOLDER_TYPE
    {
        ROOT_FOLDER = 0,
        SUB_FOLDER = 1
    }

    /// <summary>Document-server generation, as GetSPVersion returns it.</summary>
    public enum SP_VERSION
    {
        SP2K3 = 2,
        SP2K7 = 3
    }

    public enum ERROR_CODES
    {
        ERROR_WARN_DIR_INFO = 2
    }

    public class CommonUtils
    {
        public const int ERR_SUCCESS = 0;
        public const int ERR_GENERAL = -1;
    }

    public class PDBStruct
    {
        // the part of a folder path asked of GetFolderNameOrTitleFromPath
        public class URLFolderType
        {
            public const int eSPFolder = 100;
            public const int eSPFolderTitle = 101;
        }
    }
}

namespace SPBACKMTA
{
    /// <summary>Item kinds of the backed-up metadata.</summary>
    public enum metaTypes
    {
        TYPE_DOC_LIB_DOCUMENT = 0,
        TYPE_PIC_LIB_DOCUMENT = 1,
        TYPE_GENERIC_LIST_ITEM = 2,
        TYPE_XSN_LIB_DOCUMENT = 3,
        TYPE_KB_LIB_ITEM = 4
    }

    public enum Constants
    {
        SP_TYPE_LIST = 101
    }
}
