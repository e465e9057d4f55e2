/*
 * Holds the properties of one list field, with one subclass per field kind that adds that kind's
 * own settings. The base class is filled first. A subclass is then built from it by a copy
 * constructor that copies the shared values across. The extra settings of each subclass are not
 * touched by the copy, so the caller must assign them afterwards. Every field is public and is
 * read or written directly; no method checks or converts a value.
 */
using System;
using System.Collections.Specialized;

namespace SPDirectDip
{
	/// <summary>
	/// Summary description for CvSPField.
	/// </summary>
	public class CvSPField
	{
		public bool bIsRefField;
		public string sName;
		public string sDisplayName;
		public string sStaticName;
		public string sColumnName;
		public string sValue;
		public string sDescription;
		public string sType;
		public bool bRequired;
		public string sRowOrdinal;
		public bool bReadOnly;
		public CvSPDataType DataType;
		public string sDefault;
		public string sDefaultFormula;
		/// <summary>
		/// This is the one base field that none of the subclass copy constructors copies, so it is
		/// null on every converted object until the caller sets it again.
		/// </summary>
		public string sFieldPropertyXml;
		/// <summary>
		/// Leaves every field at its language default: null strings, false flags and the default
		/// value of DataType. The subclass constructors run this implicitly before their own
		/// copying.
		/// </summary>
		public CvSPField()
		{
		}
	}
	public class CvSPFieldText : CvSPField
	{
		/// <summary>
		/// The initializer runs before the constructor body, so a copied base never overrides this
		/// 255. The value stays until the caller assigns another.
		/// </summary>
		public int nMaxLength = 255;
		/// <summary>
		/// Copies fourteen shared values from the base. A null baseField throws a
		/// NullReferenceException on the first assignment, before anything is copied.
		/// </summary>
		public CvSPFieldText(CvSPField baseField)
		{
			// The assignments are independent of each other, so their order is free. A new base
			// field needs a matching line here and in every sibling constructor.
			bIsRefField = baseField.bIsRefField;
			sName = baseField.sName;
			sDisplayName = baseField.sDisplayName;
			sStaticName = baseField.sStaticName;
			sColumnName = baseField.sColumnName;
			sValue = baseField.sValue;
			sDescription = baseField.sDescription;
			sType = baseField.sType;
			bRequired = baseField.bRequired;
			sRowOrdinal = baseField.sRowOrdinal;
			bReadOnly = baseField.bReadOnly;
			DataType = baseField.DataType;
			sDefault = baseField.sDefault;
			sDefaultFormula = baseField.sDefaultFormula;
		}
	}
	public class CvSPFieldNote : CvSPField
	{
		/// <summary>
		/// These note settings start as false and 0, because the copy from the base never fills
		/// them.
		/// </summary>
		public bool bUnlimitedLengthInDocumentLibrary;
		public int nNumLines;
		public bool bSortable;
		public bool bMultiLineField;
		public bool bIsRichText;
		
		/// <summary>
		/// Same copy as the other subclasses. The note-specific flags and the line count stay at
		/// their defaults until the caller assigns them.
		/// </summary>
		public CvSPFieldNote(CvSPField baseField)
		{
			bIsRefField = baseField.bIsRefField;
			sName = baseField.sName;
			sDisplayName = baseField.sDisplayName;
			sStaticName = baseField.sStaticName;
			sColumnName = baseField.sColumnName;
			sValue = baseField.sValue;
			sDescription = baseField.sDescription;
			sType = baseField.sType;
			bRequired = baseField.bRequired;
			sRowOrdinal = baseField.sRowOrdinal;
			bReadOnly = baseField.bReadOnly;
			DataType = baseField.DataType;
			sDefault = baseField.sDefault;
			sDefaultFormula = baseField.sDefaultFormula;
		}
	}
	public class CvSPFieldChoice : CvSPField
	{
		public string sFormat;
		public bool bFillInChoice;
		/// <summary>
		/// Stays null after construction; the caller must create and fill the collection before
		/// reading choices.
		/// </summary>
		public StringCollection Choices;
		
		/// <summary>
		/// Only shared values are copied. sFormat, bFillInChoice and Choices stay null or false.
		/// </summary>
		public CvSPFieldChoice(CvSPField baseField)
		{
			bIsRefField = baseField.bIsRefField;
			sName = baseField.sName;
			sDisplayName = baseField.sDisplayName;
			sStaticName = baseField.sStaticName;
			sColumnName = baseField.sColumnName;
			sValue = baseField.sValue;
			sDescription = baseField.sDescription;
			sType = baseField.sType;
			bRequired = baseField.bRequired;
			sRowOrdinal = baseField.sRowOrdinal;
			bReadOnly = baseField.bReadOnly;
			DataType = baseField.DataType;
			sDefault = baseField.sDefault;
			sDefaultFormula = baseField.sDefaultFormula;
		}
	}
	public class CvSPFieldNumber : CvSPField
	{
		/// <summary>
		/// The range starts as 0 to 0, and nDecimals starts at 0, until the caller sets them from
		/// the field's definition.
		/// </summary>
		public double dMin;
		public double dMax;
		public bool bPercentage;
		public int nDecimals;
		
		public CvSPFieldNumber(CvSPField baseField)
		{
			bIsRefField = baseField.bIsRefField;
			sName = baseField.sName;
			sDisplayName = baseField.sDisplayName;
			sStaticName = baseField.sStaticName;
			sColumnName = baseField.sColumnName;
			sValue = baseField.sValue;
			sDescription = baseField.sDescription;
			sType = baseField.sType;
			bRequired = baseField.bRequired;
			sRowOrdinal = baseField.sRowOrdinal;
			bReadOnly = baseField.bReadOnly;
			DataType = baseField.DataType;
			sDefault = baseField.sDefault;
			sDefaultFormula = baseField.sDefaultFormula;
		}
	}
	public class CvSPFieldCurrency : CvSPField
	{
		public double dMin;
		public double dMax;
		public int nDecimals;
		/// <summary>
		/// Starts at 0 because the copy constructor does not fill it.
		/// </summary>
		public int nLCID;
		
		public CvSPFieldCurrency(CvSPField baseField)
		{
			bIsRefField = baseField.bIsRefField;
			sName = baseField.sName;
			sDisplayName = baseField.sDisplayName;
			sStaticName = baseField.sStaticName;
			sColumnName = baseField.sColumnName;
			sValue = baseField.sValue;
			sDescription = baseField.sDescription;
			sType = baseField.sType;
			bRequired = baseField.bRequired;
			sRowOrdinal = baseField.sRowOrdinal;
			bReadOnly = baseField.bReadOnly;
			DataType = baseField.DataType;
			sDefault = baseField.sDefault;
			sDefaultFormula = baseField.sDefaultFormula;
		}
	}
	public class CvSPFieldDateTime : CvSPField
	{
		public string sFormat;
		
		public CvSPFieldDateTime(CvSPField baseField)
		{
			bIsRefField = baseField.bIsRefField;
			sName = baseField.sName;
			sDisplayName = baseField.sDisplayName;
			sStaticName = baseField.sStaticName;
			sColumnName = baseField.sColumnName;
			sValue = baseField.sValue;
			sDescription = baseField.sDescription;
			sType = baseField.sType;
			bRequired = baseField.bRequired;
			sRowOrdinal = baseField.sRowOrdinal;
			bReadOnly = baseField.bReadOnly;
			DataType = baseField.DataType;
			sDefault = baseField.sDefault;
			sDefaultFormula = baseField.sDefaultFormula;
		}
	}
	public class CvSPFieldCalculated : CvSPField
	{
		public string sFormat;
		public bool bPercentage;
		public int nDecimals;
		public int nLCID;
		public string sResultType;
		public string sFormula;
		/// <summary>
		/// Left null by the constructor, like sFormula and sResultType, so the caller fills them
		/// before use.
		/// </summary>
		public StringCollection FieldRefs;
		
		public CvSPFieldCalculated(CvSPField baseField)
		{
			bIsRefField = baseField.bIsRefField;
			sName = baseField.sName;
			sDisplayName = baseField.sDisplayName;
			sStaticName = baseField.sStaticName;
			sColumnName = baseField.sColumnName;
			sValue = baseField.sValue;
			sDescription = baseField.sDescription;
			sType = baseField.sType;
			bRequired = baseField.bRequired;
			sRowOrdinal = baseField.sRowOrdinal;
			bReadOnly = baseField.bReadOnly;
			DataType = baseField.DataType;
			sDefault = baseField.sDefault;
			sDefaultFormula = baseField.sDefaultFormula;
		}
	}
	public class CvSPFieldLookup : CvSPField
	{
		/// <summary>
		/// Starts as Guid.Empty because the copy does not touch it.
		/// </summary>
		public Guid gList;
		public string sShowField;
		public bool bMulti;
		public bool bSortable;
		public bool bUnlimitedLengthInDocumentLibrary;
		public CvSPFieldLookup(CvSPField baseField)
		{
			bIsRefField = baseField.bIsRefField;
			sName = baseField.sName;
			sDisplayName = baseField.sDisplayName;
			sStaticName = baseField.sStaticName;
			sColumnName = baseField.sColumnName;
			sValue = baseField.sValue;
			sDescription = baseField.sDescription;
			sType = baseField.sType;
			bRequired = baseField.bRequired;
			sRowOrdinal = baseField.sRowOrdinal;
			bReadOnly = baseField.bReadOnly;
			DataType = baseField.DataType;
			sDefault = baseField.sDefault;
			sDefaultFormula = baseField.sDefaultFormula;
		}
	}
	public class CvSPFieldPersonOrGroup : CvSPField
	{
		public string sList;
		public string sShowField;
		public string sUserSelectionMode;
		/// <summary>
		/// Starts at 0, and the string settings start as null, until assigned.
		/// </summary>
		public int nUserSelectionScope;
		public bool bMulti;
		public bool bSortable;
		
		public CvSPFieldPersonOrGroup(CvSPField baseField)
		{
			bIsRefField = baseField.bIsRefField;
			sName = baseField.sName;
			sDisplayName = baseField.sDisplayName;
			sStaticName = baseField.sStaticName;
			sColumnName = baseField.sColumnName;
			sValue = baseField.sValue;
			sDescription = baseField.sDescription;
			sType = baseField.sType;
			bRequired = baseField.bRequired;
			sRowOrdinal = baseField.sRowOrdinal;
			bReadOnly = baseField.bReadOnly;
			DataType = baseField.DataType;
			sDefault = baseField.sDefault;
			sDefaultFormula = baseField.sDefaultFormula;
		}
	}
	public class CvSPFieldLink : CvSPField
	{
		public string sFormat;
		public string sCol2Name;
		public string sCol2Value;
		/// <summary>
		/// This second column's type is separate from the copied DataType and keeps its default
		/// until the caller sets it.
		/// </summary>
		public CvSPDataType col2DataType;
		
		public CvSPFieldLink(CvSPField baseField)
		{
			bIsRefField = baseField.bIsRefField;
			sName = baseField.sName;
			sDisplayName = baseField.sDisplayName;
			sStaticName = baseField.sStaticName;
			sColumnName = baseField.sColumnName;
			sValue = baseField.sValue;
			sDescription = baseField.sDescription;
			sType = baseField.sType;
			bRequired = baseField.bRequired;
			sRowOrdinal = baseField.sRowOrdinal;
			bReadOnly = baseField.bReadOnly;
			DataType = baseField.DataType;
			sDefault = baseField.sDefault;
			sDefaultFormula = baseField.sDefaultFormula;
		}
	}
}
