using System;
using System.Collections.Specialized;
using System.Data.SqlClient;
using System.Data.SqlTypes;

namespace SPDirectDip
{
    /***************************************************************/
    /* Type of a SP2007 file system object.                        */
    /***************************************************************/
    public enum CvSPFileSystemObjectType
    {
        Invalid = -1,
        File = 0,
        Folder = 1,
        Web = 2
    };



    /*************************************************************/
    /* Data types of a SP2007 field.                             */
    /*************************************************************/
    public enum CvSPDataType
    {
        DT_TEXT = 1,
        DT_VARCHAR = 2,
        DT_STRING = 3,
        DT_SHORT = 4,
        DT_INT = 5,
        DT_FLOAT = 6,
        DT_DATETIME = 7,
        DT_BOOLEAN = 8,
        DT_GUID = 9,
        DT_BYTEARRAY = 10,
        DT_UNKNOWN = 30
    }

    /*************************************************************/
    /* Base class to represent a SP2007 field.                   */
    /*************************************************************/
    public class CvSPField
    {
	    /// <summary>
	    /// When true, sValue cannot be read straight from the row; it must be resolved through the
	    /// referenced record.
	    /// </summary>
	    public bool bIsRefField;			// true if field is implemented as a forign key. need to back track to get value
	    public string sName;
	    public string sDisplayName;
	    public string sStaticName;
	    public string sColumnName;
	    public string sValue;                    // value of this field as a string

	    public string sDescription;
	    public string sType;				    // type of SP field like MultiLineText, Number etc.
	    public bool bRequired;
	    /// <summary>
	    /// Kept as a string rather than an int, so callers must parse it before indexing a row.
	    /// </summary>
	    public string sRowOrdinal;			    // column ordinal for that field name.
	    public bool bReadOnly;                   // ReadOnly field
	    public CvSPDataType DataType;            // SP2007 Date type like DT_DATETIME, DT_TEXT etc.
	    public string sDefault;                  // default value of this field

        /// <summary>
        /// Held apart from sDefault so a formula default is not taken for a literal value.
        /// </summary>
        public string sDefaultFormula;        // default value in the form of a formula like =Today, =Me
        public string sFieldPropertyXml;        // across all SP2003 extracted fields

        /// <summary>
        /// A copy of the same type, so values read into it leave this field as it was.
        /// </summary>
        public CvSPField Copy()
        {
            return (CvSPField)MemberwiseClone();
        }
    };



    /****************************************************************/
	/* Class to hold a single text line SP2007 field                */
	/****************************************************************/
    public class CvSPFieldText : CvSPField
    {
	    /// <summary>
	    /// Starts at 255 for every new text field until the caller sets another limit.
	    /// </summary>
	    public int nMaxLength = 255;



        #region " Constructors "

        /// <summary>
        /// Copies every base member except sFieldPropertyXml, which stays null here; a new member
        /// added to CvSPField must also be copied in this and each sibling constructor.
        /// </summary>
        public CvSPFieldText(CvSPField baseField)
        {
            this.bIsRefField = baseField.bIsRefField;
            this.sName = baseField.sName;
            this.sDisplayName = baseField.sDisplayName;
            this.sStaticName = baseField.sStaticName;
            this.sColumnName = baseField.sColumnName;
            this.sValue = baseField.sValue;
            this.sDescription = baseField.sDescription;
            this.sType = baseField.sType;
            this.bRequired = baseField.bRequired;
            this.sRowOrdinal = baseField.sRowOrdinal;
            this.bReadOnly = baseField.bReadOnly;
            this.DataType = baseField.DataType;
            this.sDefault = baseField.sDefault;
            this.sDefaultFormula = baseField.sDefaultFormula;
        }

        #endregion
    };




    /****************************************************************/
	/* Class to hold a note field SP2007 field.                     */
	/****************************************************************/
    public class CvSPFieldNote : CvSPField
    {
        public bool bUnlimitedLengthInDocumentLibrary;
        public int nNumLines;
        public bool bSortable;
        /// <summary>
        /// Sources that do not tell plain multi-line text from rich text leave this flag
        /// unreliable, so check bIsRichText as well.
        /// </summary>
        public bool bMultiLineField; //true if field is multi-line text field otherwise false meaning its rich text (HTML). There's no way to determine from sp2003 fields whether the field was multiline or plain text coz implemenation of both doesn't differ
        public bool bIsRichText; //false mean plain text
        public RichTextMode cvRichTextMode;
        public bool bAppendOnly;
        
        #region " Constructors "

        /// <summary>
        /// Same member-by-member copy as the other field types; sFieldPropertyXml and every
        /// note-only flag stay at their defaults until set by the caller.
        /// </summary>
        public CvSPFieldNote(CvSPField baseField)
        {
            this.bIsRefField = baseField.bIsRefField;
            this.sName = baseField.sName;
            this.sDisplayName = baseField.sDisplayName;
            this.sStaticName = baseField.sStaticName;
            this.sColumnName = baseField.sColumnName;
            this.sValue = baseField.sValue;
            this.sDescription = baseField.sDescription;
            this.sType = baseField.sType;
            this.bRequired = baseField.bRequired;
            this.sRowOrdinal = baseField.sRowOrdinal;
            this.bReadOnly = baseField.bReadOnly;
            this.DataType = baseField.DataType;
            this.sDefault = baseField.sDefault;
            this.sDefaultFormula = baseField.sDefaultFormula;
        }

        #endregion
    };




    /****************************************************************/
	/* Class to hold a choice SP2007 field                          */
	/****************************************************************/
    public class CvSPFieldChoice : CvSPField
    {
        public string sFormat; //dropdown or menu or radiobutton in FormatType
        public bool bFillInChoice;
        public StringCollection Choices; //Choices property

        #region " Constructors "

        /// <summary>
        /// Choices is left null by this constructor, so callers must create it before adding
        /// entries.
        /// </summary>
        public CvSPFieldChoice(CvSPField baseField)
        {
            this.bIsRefField = baseField.bIsRefField;
            this.sName = baseField.sName;
            this.sDisplayName = baseField.sDisplayName;
            this.sStaticName = baseField.sStaticName;
            this.sColumnName = baseField.sColumnName;
            this.sValue = baseField.sValue;
            this.sDescription = baseField.sDescription;
            this.sType = baseField.sType;
            this.bRequired = baseField.bRequired;
            this.sRowOrdinal = baseField.sRowOrdinal;
            this.bReadOnly = baseField.bReadOnly;
            this.DataType = baseField.DataType;
            this.sDefault = baseField.sDefault;
            this.sDefaultFormula = baseField.sDefaultFormula;
        }

        #endregion
    };




    /****************************************************************/
	/* Class to. hold a number SP2007 field                         */
	/****************************************************************/
    public class CvSPFieldNumber : CvSPField
    {
        public double dMin;
	    public double dMax;
        public bool bPercentage; //DEFAULT FALSE
        /// <summary>
        /// Callers are expected to keep this within 0 to 20.
        /// </summary>
        public int nDecimals; //0-20

        #region " Constructors "

        /// <summary>
        /// Copies only base members; dMin, dMax and nDecimals start at zero, so an unset range
        /// reads as min = max = 0.
        /// </summary>
        public CvSPFieldNumber(CvSPField baseField)
        {
            this.bIsRefField = baseField.bIsRefField;
            this.sName = baseField.sName;
            this.sDisplayName = baseField.sDisplayName;
            this.sStaticName = baseField.sStaticName;
            this.sColumnName = baseField.sColumnName;
            this.sValue = baseField.sValue;
            this.sDescription = baseField.sDescription;
            this.sType = baseField.sType;
            this.bRequired = baseField.bRequired;
            this.sRowOrdinal = baseField.sRowOrdinal;
            this.bReadOnly = baseField.bReadOnly;
            this.DataType = baseField.DataType;
            this.sDefault = baseField.sDefault;
            this.sDefaultFormula = baseField.sDefaultFormula;
        }

        #endregion



    };




    /****************************************************************/
	/* Class to. hold a currency SP2007 field                       */
	/****************************************************************/
    public class CvSPFieldCurrency : CvSPField
    {
        public double dMin;
	    public double dMax;
        public int nDecimals; //0-20
        public int nLCID;

        #region " Constructors "

        /// <summary>
        /// Copies only base members; nLCID starts at zero until the caller sets the currency
        /// locale.
        /// </summary>
        public CvSPFieldCurrency(CvSPField baseField)
        {
            this.bIsRefField = baseField.bIsRefField;
            this.sName = baseField.sName;
            this.sDisplayName = baseField.sDisplayName;
            this.sStaticName = baseField.sStaticName;
            this.sColumnName = baseField.sColumnName;
            this.sValue = baseField.sValue;
            this.sDescription = baseField.sDescription;
            this.sType = baseField.sType;
            this.bRequired = baseField.bRequired;
            this.sRowOrdinal = baseField.sRowOrdinal;
            this.bReadOnly = baseField.bReadOnly;
            this.DataType = baseField.DataType;
            this.sDefault = baseField.sDefault;
            this.sDefaultFormula = baseField.sDefaultFormula;
        }

        #endregion


    };




    /*******************************************************************/
    /* Class to. hold a datetime SP2007 field                          */
    /*******************************************************************/
    public class CvSPFieldDateTime : CvSPField
    {
        public string sFormat; //dateOnly or dateTime in FormatType property


        #region " Constructors "

        public CvSPFieldDateTime(CvSPField baseField)
        {
            this.bIsRefField = baseField.bIsRefField;
            this.sName = baseField.sName;
            this.sDisplayName = baseField.sDisplayName;
            this.sStaticName = baseField.sStaticName;
            this.sColumnName = baseField.sColumnName;
            this.sValue = baseField.sValue;
            this.sDescription = baseField.sDescription;
            this.sType = baseField.sType;
            this.bRequired = baseField.bRequired;
            this.sRowOrdinal = baseField.sRowOrdinal;
            this.bReadOnly = baseField.bReadOnly;
            this.DataType = baseField.DataType;
            this.sDefault = baseField.sDefault;
            this.sDefaultFormula = baseField.sDefaultFormula;
        }

        #endregion
    };




    /*********************************************************/
    /* Class to. hold a calculated SP2007 field              */
    /*********************************************************/
    public class CvSPFieldCalculated : CvSPField
    {
        /// <summary>
        /// The display format, set apart from sResultType, which names the data type the formula
        /// yields.
        /// </summary>
        public string sFormat; //Text, DateOnly, DateTime, Number, Currency, TRUE/FALSE
        public bool bPercentage; //DEFAULT FALSE
        public int nDecimals; //0-20
        public int nLCID;
        public string sResultType; //Text Boolean Number DateTime Currency
        public string sFormula;
        public StringCollection FieldRefs; //once this fields refers ()

        #region " Constructors "

        /// <summary>
        /// FieldRefs is left null here, so code that walks the formula's referenced fields must
        /// handle null.
        /// </summary>
        public CvSPFieldCalculated(CvSPField baseField)
        {
            this.bIsRefField = baseField.bIsRefField;
            this.sName = baseField.sName;
            this.sDisplayName = baseField.sDisplayName;
            this.sStaticName = baseField.sStaticName;
            this.sColumnName = baseField.sColumnName;
            this.sValue = baseField.sValue;
            this.sDescription = baseField.sDescription;
            this.sType = baseField.sType;
            this.bRequired = baseField.bRequired;
            this.sRowOrdinal = baseField.sRowOrdinal;
            this.bReadOnly = baseField.bReadOnly;
            this.DataType = baseField.DataType;
            this.sDefault = baseField.sDefault;
            this.sDefaultFormula = baseField.sDefaultFormula;
        }

        #endregion
    };




    /*******************************************************************/
    /* Class to. hold a lookup SP2007 field                            */
    /*******************************************************************/
    public class CvSPFieldLookup : CvSPField
    {
        public Guid gList;
        public string sShowField;
        public bool bMulti;
        public bool bSortable;
        public bool bUnlimitedLengthInDocumentLibrary;

        #region " Constructors "

        /// <summary>
        /// gList starts as Guid.Empty, meaning no target list until the caller assigns one.
        /// </summary>
        public CvSPFieldLookup(CvSPField baseField)
        {
            this.bIsRefField = baseField.bIsRefField;
            this.sName = baseField.sName;
            this.sDisplayName = baseField.sDisplayName;
            this.sStaticName = baseField.sStaticName;
            this.sColumnName = baseField.sColumnName;
            this.sValue = baseField.sValue;
            this.sDescription = baseField.sDescription;
            this.sType = baseField.sType;
            this.bRequired = baseField.bRequired;
            this.sRowOrdinal = baseField.sRowOrdinal;
            this.bReadOnly = baseField.bReadOnly;
            this.DataType = baseField.DataType;
            this.sDefault = baseField.sDefault;
            this.sDefaultFormula = baseField.sDefaultFormula;
        }

        #endregion
    };




    /*********************************************************************/
    /* Class to. hold a user or group SP2007 field                       */
    /*********************************************************************/
    public class CvSPFieldPersonOrGroup : CvSPField
    {
        public string sList;
	    public string sShowField;
        public string sUserSelectionMode;
        public int nUserSelectionScope;
        public bool bMulti;
        public bool bSortable;
        
        #region " Constructors "

        /// <summary>
        /// sList is a string here, not a Guid as in the lookup field, so both field types cannot
        /// share lookup-list handling.
        /// </summary>
        public CvSPFieldPersonOrGroup(CvSPField baseField)
        {
            this.bIsRefField = baseField.bIsRefField;
            this.sName = baseField.sName;
            this.sDisplayName = baseField.sDisplayName;
            this.sStaticName = baseField.sStaticName;
            this.sColumnName = baseField.sColumnName;
            this.sValue = baseField.sValue;
            this.sDescription = baseField.sDescription;
            this.sType = baseField.sType;
            this.bRequired = baseField.bRequired;
            this.sRowOrdinal = baseField.sRowOrdinal;
            this.bReadOnly = baseField.bReadOnly;
            this.DataType = baseField.DataType;
            this.sDefault = baseField.sDefault;
            this.sDefaultFormula = baseField.sDefaultFormula;
        }

        #endregion
    };




    /****************************************************************/
    /* Class to. hold a SP2007 link field                           */
    /****************************************************************/
    public class CvSPFieldLink : CvSPField
    {
        public string sFormat;             //Hyperlink or Picture
        /// <summary>
        /// A link field takes two source columns: sColumnName/sValue hold the first and the Col2
        /// members hold the second.
        /// </summary>
        public string sCol2Name;           //the second column in SP2003 document with name
        public string sCol2Value;           //the second column in SP2003 document with value
        public CvSPDataType col2DataType;   //the second column in SP2003 document with SP2007 data type

        #region " Constructors "

        /// <summary>
        /// The Col2 members are not copied from the base field and must be filled in by the caller.
        /// </summary>
        public CvSPFieldLink(CvSPField baseField)
        {
            this.bIsRefField = baseField.bIsRefField;
            this.sName = baseField.sName;
            this.sDisplayName = baseField.sDisplayName;
            this.sStaticName = baseField.sStaticName;
            this.sColumnName = baseField.sColumnName;
            this.sValue = baseField.sValue;
            this.sDescription = baseField.sDescription;
            this.sType = baseField.sType;
            this.bRequired = baseField.bRequired;
            this.sRowOrdinal = baseField.sRowOrdinal;
            this.bReadOnly = baseField.bReadOnly;
            this.DataType = baseField.DataType;
            this.sDefault = baseField.sDefault;
            this.sDefaultFormula = baseField.sDefaultFormula;
        }

        #endregion

    };
}
