/*
 * Converts record routing rules to and from CVMOSSContentType objects. It copies the rule names
 * and each required property's column settings between ContentTypeProperties and the Field type.
 * DeSerializeMossData turns rules into content types, BuildMossData does the reverse, and
 * BuildMossDataXML encodes BuildMossData's output as a string through XMLHelper. Both directions
 * translate the column type with the pair ConvertDM2EnumtoMossType and ConvertMossTypetoDM2Enum,
 * then copy only the settings block that matches that type. All members are static and share no
 * state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvevel.MOSS.RecordsManagement;
using DM2ContentIndexingDataContract;
using GALLANIX.Moss.RecordRepository.Holder;

namespace DM2WebLib.RecordCenter
{
    public class Helper
    {
        /// <summary>
        /// Builds one CVMOSSContentType per rule, in input order. A null or empty rule list gives
        /// an empty list rather than null. Every property of a rule becomes a Field marked as
        /// required.
        /// </summary>
        public static List<CVMOSSContentType> DeSerializeMossData(List<RecordRoutingRule> mossRules)
        {
            CVMOSSContentType mossContentType = null;
            List<CVMOSSContentType> mossContentTypeList = new List<CVMOSSContentType>();
            if (null != mossRules && mossRules.Count > 0)
            {
                
                foreach (RecordRoutingRule recordRoutingRule in mossRules)
                {
                    mossContentType = new CVMOSSContentType();
                    // The content type goes into the list before its fields are set. The list
                    // holds the reference, so the assignments below still show in the result.
                    mossContentTypeList.Add(mossContentType);
                    mossContentType.ContentTypeName = recordRoutingRule.contenttypeName;
                    mossContentType.DocumentLibraryName = recordRoutingRule.documentLibaryName;
                    mossContentType.RecordRoutingName = recordRoutingRule.recordRoutingRuleName;
                    // Each content type gets a fresh field list, so a rule with no properties ends
                    // up with an empty RequiredProperties list.
                    mossContentType.RequiredProperties = new List<GALLANIX.Moss.RecordRepository.Field>();
                   
                    GALLANIX.Moss.RecordRepository.Field fld = null;
                    if (null != recordRoutingRule.properties && recordRoutingRule.properties.Count > 0)
                    {
                        foreach (ContentTypeProperties prop in recordRoutingRule.properties)
                        {
                            fld = new GALLANIX.Moss.RecordRepository.Field();
                            fld.requiredProperty = true;
                            mossContentType.RequiredProperties.Add(fld);
                            // The type is stored as a string. For example, ContentType.Note
                            // becomes "Note", and a member with no mapping gives an empty string.
                            fld.Type =  ConvertDM2EnumtoMossType(prop.contentType);
                            fld.Name = prop.name; 
                            // Only the settings block matching the property's type is read.
                            // Checkbox, Lookup and LookupId have no case, so those fields carry
                            // just Type, Name and the required flag.
                            switch (prop.contentType)
                            {
                                case ContentType.Choice:
                                case ContentType.MultiChoice:
                                    {
                                        fld.choiceColumn.allowFillInChoices = prop.choiceField.allowFillInChoice;
                                        fld.choiceColumn.defaultChoice = prop.choiceField.defaultChoice; 
                                        // The format enum is kept as its integer in cvFormat, and
                                        // the UI format is derived from that integer by
                                        // MOSSHelper. This lets BuildMossData recover the enum
                                        // from cvFormat alone.
                                        fld.choiceColumn.cvFormat = (int)prop.choiceField.format;
                                        fld.choiceColumn.uiFormat = MOSSHelper.ConvertDM2EnumToMossChoiceFormat(fld.choiceColumn.cvFormat);
                                        // AddRange appends, so the choices are added after
                                        // anything possibleValues already holds.
                                        fld.choiceColumn.possibleValues.AddRange(prop.choiceField.possibleChoices);
                                         
                                    } break;
                                case ContentType.Note:
                                    {
                                        fld.noteColumn.numberOfLines = prop.noteField.numberOfLines;
                                        fld.noteColumn.defaultValue = prop.noteField.selectedValue;
                                    } break;
                                case ContentType.DateTime:
                                    {
                                        // As with choices, the integer form of the format is kept
                                        // in cvFormat and the column's own format is derived from
                                        // it.
                                        fld.dateTimeColumn.cvFormat = (int)prop.dataTimeField.dateTimeFormat;
                                        fld.dateTimeColumn.format = MOSSHelper.ConvertDM2EnumToMossDateTimeformat(fld.dateTimeColumn.cvFormat); 

                                    }break;
                                case ContentType.URL:
                                    {
                                        fld.urlColumn.cvFormat = (int)prop.urlField.format;
                                        fld.urlColumn.format = MOSSHelper.ConvertDM2EnumToMossURLformat(fld.urlColumn.cvFormat); 
                                    }break;
                                case ContentType.Currency:
                                    {
                                        // Currency copies the min, max and default values together
                                        // with their Specified flags. The flags tell whether each
                                        // value was given at all.
                                        fld.currencyColumn.currencyDecimals = prop.currentyField.currencyDecimals;
                                        fld.currencyColumn.currencyLCID = prop.currentyField.currencyLCID;
                                        fld.currencyColumn.currencyMin = prop.currentyField.currencyMin;
                                        fld.currencyColumn.currencyMax = prop.currentyField.currencyMax;
                                        fld.currencyColumn.isCurrencyMinSpecified = prop.currentyField.isCurrencyMinSpecified;
                                        fld.currencyColumn.isCurrencyMaxSpecified = prop.currentyField.isCurrencyMaxSpecified;
                                        fld.currencyColumn.isDefaultValueSpecified = prop.currentyField.isDefaultValueSpecified; 
                                        fld.currencyColumn.defaultValue = prop.currentyField.selectedValue;
                                    }break;
                                case ContentType.Number:
                                    {
                                        // Number settings follow the same
                                        // value-plus-Specified-flag pattern as currency.
                                        fld.numberColumn.numericMin = prop.numberField.numberMin;
                                        fld.numberColumn.numericMax = prop.numberField.numberMax;

                                        fld.numberColumn.isNumericMinSpecified = prop.numberField.isNumberMinSpecified;
                                        fld.numberColumn.isNumericMaxSpecified = prop.numberField.isNumberMaxSpecified;
                                        fld.numberColumn.isDefaultValueSpecified = prop.numberField.isDefaultValueSpecified;
                                        fld.numberColumn.defaultValue = prop.numberField.selectedValue;
                                    }break;
                                case ContentType.Text:
                                    {
                                        fld.textColumn.maxLength = prop.textField.maxLength;
                                        fld.textColumn.defaultValue = prop.textField.selectedValue;
                                    }break;
                            }
                        }
                    }
                }
            }
            return mossContentTypeList;
        }

        /// <summary>
        /// Reverses DeSerializeMossData, producing one RecordRoutingRule per content type in input
        /// order. mossContentTypeList must not be null because it is enumerated directly; an empty
        /// list gives an empty rule list.
        /// </summary>
        public static List<RecordRoutingRule> BuildMossData(List<CVMOSSContentType> mossContentTypeList)
        {
            RecordRoutingRule mossRule = null;
            List<RecordRoutingRule> mossRules = new List<RecordRoutingRule>();
            List<ContentTypeProperties> properties = null;
            ContentTypeProperties prop = null;

            foreach (CVMOSSContentType mossContentType in mossContentTypeList)
            {
                mossRule = new RecordRoutingRule();
                mossRule.contenttypeName = mossContentType.ContentTypeName;
                // Content types carry no description, so each rule gets an empty one.
                mossRule.description = string.Empty;
                mossRule.documentLibaryName = mossContentType.DocumentLibraryName;
                mossRule.recordRoutingRuleName = mossContentType.RecordRoutingName;
                properties = new List<ContentTypeProperties>();
                // The properties list is attached to the rule only when there is at least one
                // required field. Otherwise the rule keeps whatever properties value
                // RecordRoutingRule starts with.
                if (null != mossContentType.RequiredProperties && mossContentType.RequiredProperties.Count > 0)
                {
                    mossRule.properties = properties;
                    foreach (GALLANIX.Moss.RecordRepository.Field fld in mossContentType.RequiredProperties)
                    {
                        prop = new ContentTypeProperties();
                        // The type string is mapped back to the enum. For example, "Boolean"
                        // becomes Checkbox, while a string with no mapping becomes Text.
                        prop.contentType = ConvertMossTypetoDM2Enum(fld.Type);
                        // The routing criterion carries only the type; its name and value are left
                        // empty.
                        prop.rule = new RoutingRuleCriteria();
                        prop.rule.name = string.Empty;
                        prop.rule.type = prop.contentType;
                        prop.rule.value = string.Empty;
                        // Every settings object is created whatever the type, so no block is left
                        // unset. Only the block chosen by the switch below receives values.
                        prop.currentyField = new CurrencyProperty();
                        prop.checkBoxField = new BooleanProperty();
                        prop.dataTimeField = new DateTimeProperty();
                        prop.lookupField = new LookupProperty();
                        prop.noteField = new NoteProperty();
                        prop.numberField = new NumberProperty();
                        prop.textField = new TextProperty();
                        prop.urlField = new URLProperty();
                        prop.choiceField = new ChoiceProperty();
                        prop.name = fld.Name;
                        switch (prop.contentType)
                        {
                            case ContentType.Choice:
                            case ContentType.MultiChoice:
                                {
                                    prop.choiceField.allowFillInChoice = fld.choiceColumn.allowFillInChoices;
                                    prop.choiceField.defaultChoice = fld.choiceColumn.defaultChoice;
                                    // Enum.IsDefined guards the cast. A cvFormat integer that
                                    // matches no ChoiceFormat member falls back to Dropdown, so
                                    // the result is never an undefined enum value. DateTime falls
                                    // back to DateOnly and URL to Hyperlink in the same way.
                                    prop.choiceField.format =Enum.IsDefined(typeof(ChoiceFormat), fld.choiceColumn.cvFormat)?(ChoiceFormat)fld.choiceColumn.cvFormat: ChoiceFormat.Dropdown;
                                    // A new list is created before copying, so the property does
                                    // not hold the Field's possibleValues list itself.
                                    prop.choiceField.possibleChoices = new List<string>();
                                    prop.choiceField.possibleChoices.AddRange(fld.choiceColumn.possibleValues);
                                } break;
                            case ContentType.Note:
                                {
                                    prop.noteField.numberOfLines = fld.noteColumn.numberOfLines;
                                    prop.noteField.selectedValue = fld.noteColumn.defaultValue;
                                } break;
                            case ContentType.DateTime:
                                {
                                    // Only the enum format is restored from cvFormat; the Field's
                                    // derived format value is not read.
                                    prop.dataTimeField.dateTimeFormat = Enum.IsDefined(typeof(DateTimeFormat),fld.dateTimeColumn.cvFormat)? (DateTimeFormat)fld.dateTimeColumn.cvFormat: DateTimeFormat.DateOnly;
                                } break;
                            case ContentType.URL:
                                {
                                    prop.urlField.format = Enum.IsDefined(typeof(URLFormat),fld.urlColumn.cvFormat)? (URLFormat)fld.urlColumn.cvFormat : URLFormat.Hyperlink;
                                } break;
                            case ContentType.Currency:
                                {
                                        prop.currentyField.currencyDecimals = fld.currencyColumn.currencyDecimals;
                                        prop.currentyField.currencyLCID = fld.currencyColumn.currencyLCID;
                                        prop.currentyField.currencyMin = fld.currencyColumn.currencyMin;
                                        prop.currentyField.currencyMax = fld.currencyColumn.currencyMax;
                                        prop.currentyField.isCurrencyMinSpecified = fld.currencyColumn.isCurrencyMinSpecified;
                                        prop.currentyField.isCurrencyMaxSpecified = fld.currencyColumn.isCurrencyMaxSpecified;
                                        prop.currentyField.isDefaultValueSpecified = fld.currencyColumn.isDefaultValueSpecified; 
                                        prop.currentyField.selectedValue = fld.currencyColumn.defaultValue;
                                } break;
                            case ContentType.Number:
                                {
                                        prop.numberField.numberMax = fld.numberColumn.numericMax;
                                        prop.numberField.numberMin = fld.numberColumn.numericMin;

                                        prop.numberField.isNumberMinSpecified  = fld.numberColumn.isNumericMinSpecified;
                                        prop.numberField.isNumberMaxSpecified = fld.numberColumn.isNumericMaxSpecified;
                                        prop.numberField.isDefaultValueSpecified = fld.numberColumn.isDefaultValueSpecified;
                                        prop.numberField.selectedValue = fld.numberColumn.defaultValue;
                                } break;
                            case ContentType.Text :
                                {
                                        prop.textField.maxLength = fld.textColumn.maxLength;
                                        prop.textField.selectedValue = fld.textColumn.defaultValue;
                                } break;
                        }
                        // Adds to the list that was assigned to mossRule.properties above.
                        mossRule.properties.Add(prop);
                    }
                }
                mossRules.Add(mossRule);
            }
            return mossRules;
        }
        public static string BuildMossDataXML(List<CVMOSSContentType> mossContentTypeList)
        {
            // The rules are built first, then the whole list is passed to XMLHelper.encode, whose
            // string is returned unchanged.
            List<RecordRoutingRule> mossRules = BuildMossData(mossContentTypeList);
            return XMLHelper.encode(mossRules);
        }
        /// <summary>
        /// Maps each ContentType member to its type string, and any member not listed to an empty
        /// string. Lookup maps to "LookupMulti" and LookupId to "LookupType".
        /// </summary>
        public static string ConvertDM2EnumtoMossType(ContentType input)
        {
            string output = string.Empty;

            if (input == ContentType.Choice)
                output = "Choice";
            else if (input == ContentType.Checkbox)
                output = "Boolean";
            else if (input == ContentType.Currency)
                output = "Currency";
            else if (input == ContentType.DateTime)
                output = "DateTime";

            // This second chain starts with a plain if. Each input equals only one member, so it
            // never overwrites a value the first chain set.
            if (input == ContentType.Lookup)
                output = "LookupMulti";
            else if (input == ContentType.LookupId)
                output = "LookupType";
            else if (input == ContentType.MultiChoice)
                output = "MultiChoice";
            else if (input == ContentType.Note)
                output = "Note";
            else if (input == ContentType.Number)
                output = "Number";
            else if (input == ContentType.Text)
                output = "Text";
            else if (input == ContentType.URL)
                output = "URL";

            return output;
        }

        /// <summary>
        /// Inverse of ConvertDM2EnumtoMossType, using exact, case-sensitive string comparison.
        /// Anything unmatched, including null, stays ContentType.Text. A round trip keeps the
        /// value, for example Checkbox to "Boolean" and back to Checkbox.
        /// </summary>
        public static ContentType  ConvertMossTypetoDM2Enum(string input)
        {
            ContentType output = ContentType.Text;

            if (input == "Choice")
                output = ContentType.Choice;
            else if (input == "Boolean")
                output = ContentType.Checkbox;
            else if (input == "Currency")
                output = ContentType.Currency;
            else if (input == "DateTime")
                output = ContentType.DateTime;

            // As in the forward mapping, a plain if starts the second chain; the strings are
            // distinct, so at most one branch assigns.
            if (input == "LookupMulti")
                output = ContentType.Lookup;
            else if (input == "LookupType")
                output = ContentType.LookupId;
            else if (input == "MultiChoice")
                output = ContentType.MultiChoice;
            else if (input == "Note")
                output = ContentType.Note;
            else if (input == "Number")
                output = ContentType.Number;
            else if (input == "Text")
                output = ContentType.Text;
            else if (input == "URL")
                output = ContentType.URL;

            return output;
        }
    }
}
