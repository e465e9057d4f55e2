/*
 * Holds, in plain serializable objects, the shape of one records-center column: its names, a type
 * code and one settings object for each column kind. Every settings object is built together with
 * its Field, so code that fills or reads one kind never meets null, and the kinds that don't apply
 * keep their default values.
 */
using System;
using System.Collections.Generic;

namespace GALLANIX.Moss.RecordRepository
{
    /// <summary>
    /// One column of a records-center content type: its server type name, its DM2 type code and
    /// the settings of its kind. Every kind's settings object exists from construction on, so a
    /// parser fills the one that fits.
    /// </summary>
    [Serializable]
    public class Field
    {
        public string Name;
        public string Type;
        public int CVType;
        public bool requiredProperty;
        /// <summary>
        /// All seven settings objects start non-null. Only the one that fits Type gets filled; the
        /// others keep zero, false, null or an empty list.
        /// </summary>
        public ChoiceColumn choiceColumn = new ChoiceColumn();
        public CurrencyColumn currencyColumn = new CurrencyColumn();
        public NumberColumn numberColumn = new NumberColumn();
        public TextColumn textColumn = new TextColumn();
        public NoteColumn noteColumn = new NoteColumn();
        public DateTimeColumn dateTimeColumn = new DateTimeColumn();
        public URLColumn urlColumn = new URLColumn();
    }

    [Serializable]
    public class ChoiceColumn
    {
        public string defaultChoice;
        /// <summary>
        /// Starts as an empty list, so choices can be added without a null check.
        /// </summary>
        public List<string> possibleValues = new List<string>();
        public bool allowFillInChoices;
        public string uiFormat;
        public int cvFormat;
    }

    [Serializable]
    public class CurrencyColumn
    {
        public float currencyMin;
        /// <summary>
        /// A float defaults to 0, and 0 is also a valid bound. This flag is what separates a
        /// minimum of 0 from no minimum at all; the other isXSpecified flags do the same for their
        /// values.
        /// </summary>
        public bool isCurrencyMinSpecified;
        public float currencyMax;
        public bool isCurrencyMaxSpecified;
        public int currencyDecimals;
        public int currencyLCID;
        public float defaultValue;
        public bool isDefaultValueSpecified;
    }

    [Serializable]
    public class NumberColumn
    {
        public float numericMin;
        public bool isNumericMinSpecified;
        public float numericMax;
        public bool isNumericMaxSpecified;
        public float defaultValue;
        public bool isDefaultValueSpecified;
    }

    [Serializable]
    public class TextColumn
    {
        public int maxLength;
        public string defaultValue;
    }

    [Serializable]
    public class NoteColumn
    {
        public int numberOfLines;
        public string defaultValue;
    }

    [Serializable]
    public class DateTimeColumn
    {
        public string format;
        public int cvFormat;
    }

    [Serializable]
    public class URLColumn
    {
        public string format;
        public int cvFormat;
    }
}
