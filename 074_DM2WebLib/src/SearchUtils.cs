/*
 * Builds query value types and modifiers from field names, and maps old sort names to new ones.
 * getValueTypeForField takes the data type from getFieldDataType and a modifier from
 * getRangeModifier or getModifierForField, then joins the two with buildValueType. The
 * buildValueType and buildModifier overloads only fill the message objects, turning the modifier
 * type and value enums into their names as strings. Each ValueType gets a new one-item modifier
 * list, except in the list overload, which keeps the list it is given. LegacySearchSortName maps
 * old sort keys to new field names and falls back to the size field.
 */
using System;
using System.Collections.Generic;
using DM2ContentIndexingMsg;
using ValueType = DM2ContentIndexingMsg.ValueType;

namespace DM2WebLib
{
    public class SearchUtils
    {
        /// <summary>
        /// Builds a "literal" phrase.
        /// </summary>
        private static ValueType LiteralPhraseValueType;

        /// <summary>
        /// Returns a new modifier on each call, with type range, value whole and literal data.
        /// </summary>
        public static Modifier getRangeModifier() {
            Modifier rangeModifier = buildModifier(ModifierType.range,
                                                                ModifierValue.whole,
                                                                ValueDataType.literal);
            return rangeModifier;
        }

        public static ValueType getValueTypeForField(string field) {
            return getValueTypeForField(field, false);
        }

        /// <summary>
        /// A range field keeps its own data type but takes the range modifier. For example,
        /// "SIZEINKB" with isRange gives integer values with a range/whole modifier, while without
        /// isRange it gets code/whole with data type none.
        /// </summary>
        public static ValueType getValueTypeForField(string field, bool isRange) {
            ValueDataType valDataType = getFieldDataType(field);
            ValueType valueType = null;
            if(isRange)
                valueType = buildValueType(valDataType, getRangeModifier());
            else
                valueType = buildValueType(valDataType, getModifierForField(field));
            return valueType;
        }

        /// <summary>
        /// Matching ignores case, so "jobid" and "JobId" both give integer. A null name or any
        /// unlisted name gives literal.
        /// </summary>
        public static ValueDataType getFieldDataType(string fieldName) {
            if (string.Compare(fieldName, "BACKUPTIME", true) == 0) {
                return ValueDataType.timestamp;
            }
            else if (string.Compare(fieldName, "EMAIL_RECEIVED_TIME", true) == 0) {
                return ValueDataType.timestamp;
            }
            else if (string.Compare(fieldName, "JOBID", true) == 0) {
                return ValueDataType.integer;
            }
            else if (string.Compare(fieldName, "SIZEINKB", true) == 0) {
                return ValueDataType.integer;
            }
            else if (string.Compare(fieldName, "CIJOBID", true) == 0) {
                return ValueDataType.integer;
            }
            else
                return ValueDataType.literal;
        }

        public static ValueType getLiteralPhraseValueType()
        {
            // Built on the first call and returned as the same object afterwards, so a caller that
            // changes it changes it for every later caller.
            if (LiteralPhraseValueType == null)
                LiteralPhraseValueType = SearchUtils.buildValueType(ValueDataType.literal,
                                                                                ModifierType.action,
                                                                                ModifierValue.phrase, 
                                                                                ValueDataType.literal);
            return LiteralPhraseValueType;
        }

        /// <summary>
        /// Enum names become strings; for example, ModifierType.action and ModifierValue.phrase
        /// give field "action" and value "phrase".
        /// </summary>
        public static ValueType buildValueType(ValueDataType valDataType, ModifierType modField, ModifierValue modVal, ValueDataType modValDataType)
        {
            ValueType valueType = new ValueType();
            valueType.valTyp = valDataType;

            Modifier modifier = new Modifier();
            modifier.field = modField.ToString();
            modifier.value = modVal.ToString();
            modifier.valDataType = modValDataType;

            List<Modifier> modifiers = new List<Modifier>();
            modifiers.Add(modifier);

            valueType.modifiers = modifiers;
            return valueType;
        }

        /// <summary>
        /// Same as the overload above, but the modifier value is taken as given, so values outside
        /// ModifierValue can be used.
        /// </summary>
        public static ValueType buildValueType(ValueDataType valDataType, ModifierType modField, string modVal, ValueDataType modValDataType)
        {
            ValueType valueType = new ValueType();
            valueType.valTyp = valDataType;

            Modifier modifier = new Modifier();
            modifier.field = modField.ToString();
            modifier.value = modVal;
            modifier.valDataType = modValDataType;

            List<Modifier> modifiers = new List<Modifier>();
            modifiers.Add(modifier);

            valueType.modifiers = modifiers;
            return valueType;
        }

        /// <summary>
        /// The caller's list itself is stored, not a copy, so later changes to that list show up in
        /// the value type.
        /// </summary>
        public static ValueType buildValueType(ValueDataType valDataType, List<Modifier> modifiers)
        {
            return new ValueType() { valTyp = valDataType, modifiers = modifiers };
        }

        public static ValueType buildValueType(ValueDataType valDataType, Modifier modifier)
        {
            // Wraps the single modifier in a new one-item list before handing it to the list
            // overload.
            List<Modifier> modifiers = new List<Modifier>();
            modifiers.Add(modifier);

            return buildValueType(valDataType, modifiers);
        }


        public static Modifier buildModifier(ModifierType modField, ModifierValue modVal, ValueDataType modValDataType)
        {
            Modifier modifier = new Modifier() {field =  modField.ToString(),
                                                                value = modVal.ToString(),
                                                                valDataType = modValDataType };
            return modifier;
        }

        /// <summary>
        /// Same as the enum overload above, but the modifier value string is stored as given.
        /// </summary>
        public static Modifier buildModifier(ModifierType modField, string modVal, ValueDataType modValDataType)
        {
            Modifier modifier = new Modifier() {field = modField.ToString(),
                                                                value = modVal,
                                                                valDataType = modValDataType };
            return modifier;
        }

        
        /// <summary>
        /// The field "TAGS", in any case, gets action/phrase/literal, the same modifier the cached
        /// phrase value type uses; every other field gets code/whole with data type none.
        /// </summary>
        private static Modifier getModifierForField(string fieldFriendlyName)
        {
            if (string.Compare(fieldFriendlyName, 
                                        "TAGS",
                                        true) == 0) {
                return buildModifier(ModifierType.action,
                                                ModifierValue.phrase,
                                                ValueDataType.literal);
            }
            else
                return buildModifier(ModifierType.code,
                                                ModifierValue.whole,
                                                ValueDataType.none);
        }
    }



    /// <summary>
    /// Maps sort names from the old search to the field names the new search sorts by.
    /// </summary>
    public class LegacySearchSortName
    {
        /// <summary>
        /// These public names are the map keys: "size" maps to "sizeKB" and "path" to "filePath",
        /// while the other two keys map to themselves.
        /// </summary>
        public static readonly string ModifiedOrReceivedTime = "modifiedTime";
        public static readonly string Size = "size";
        public static readonly string FileNameOrSubject = "subject";
        public static readonly string Folder = "path";

        private static System.Collections.Hashtable SortNameMap;
        static LegacySearchSortName()
        {
            SortNameMap = new System.Collections.Hashtable();
            SortNameMap.Add(ModifiedOrReceivedTime, "modifiedTime");
            SortNameMap.Add(Size, "sizeKB");
            SortNameMap.Add(FileNameOrSubject, "subject");
            SortNameMap.Add(Folder, "filePath");
        }

        //Get the new sort name for a given old sort name
        public static string getNewSortName(string oldSortName)
        {
            // The Hashtable lookup is case-sensitive, and a null name throws from ContainsKey.
            if(SortNameMap.ContainsKey(oldSortName))
            {
                return SortNameMap[oldSortName].ToString();
            }
            // An unknown name such as "date" falls back to "sizeKB".
            return SortNameMap[Size].ToString();
        }
    }
}
