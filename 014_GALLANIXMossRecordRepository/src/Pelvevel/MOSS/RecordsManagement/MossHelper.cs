/*
 * Translates field definitions from list schema XML into a Field object's column settings. It also
 * maps MOSS type, choice-format, date-format and URL-format names to DM2 enum values or strings,
 * and back. The constructor fills two lookup lists that ParseFieldNode depends on, so the parsing
 * methods need a constructed helper, while the converters are static. ParseFieldNode walks a field
 * node's attributes. For a required field whose Name is not in nameList, it fills the Field's name
 * and type, calls ParseChoiceXMLNode or ParseChoiceXMLNodeForDefaultValue by type, and reads the
 * per-type attributes itself. The caller's Field is written through ref parameters, and the
 * boolean result says whether a column should be created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvevel.MOSS.RecordsManagement;
using CV;
using ManagedLogging;
using System.Xml;
namespace Pelvevel.MOSS.RecordsManagement
{
    /// <summary>
    /// Holds two per-instance lookup lists used by the parsing methods; the static converters need
    /// no instance.
    /// </summary>
    public class MOSSHelper
    {
       
        /// <summary>
        /// Internal field names, matched exactly and case-sensitively against a field's Name
        /// attribute. ParseFieldNode skips a required field whose Name appears here, leaving the
        /// Field untouched and foundRequiredColumn false.
        /// </summary>
        public List<string> nameList;
        /// <summary>
        /// Type names for which ParseFieldNode returns false even after it has filled the Field.
        /// None of them has a case in the type converters, so ConvertMossTypetoDM2Enum gives the
        /// Undefined member for each.
        /// </summary>
        public List<string> unsupportedSPPTypeNames;
        /// <summary>
        /// Both lists are built here, so they exist before any ParseFieldNode call, and each new
        /// helper gets its own lists.
        /// </summary>
        public MOSSHelper()
        {
            initListNames();
            initContentTypes();
        }

        /// <summary>
        /// Has an empty body, so the constructor's call to it changes nothing.
        /// </summary>
        private void initContentTypes()
        {
        }

        /// <summary>
        /// Converts input parameter from a MOSS type to the DM2 string equivalent. Defaults to the input if
        /// the value can't be found.
        /// </summary>
        /// <param name="input">MOSS type</param>
        /// <returns>DM2 string-type. Defaults to the type passed in if there's a problem.</returns>
        public static string ConvertMossTypeToDM2Type(string input)
        {
            // Comparison is ordinal and case-sensitive. "Text" gives
            // "DM2ContentIndexing_CONTENT_TYPE_Text", while "text" or "User" come back unchanged,
            // and null input returns null because no branch matches it.
            if (input == "Choice")
            {
                return "DM2ContentIndexing_CONTENT_TYPE_Choice";
            }
            else if (input == "Boolean")
            {
                return "DM2ContentIndexing_CONTENT_TYPE_Boolean";
            }
            else if (input == "Currency")
            {
                return "DM2ContentIndexing_CONTENT_TYPE_Currency";
            }
            else if (input == "DateTime")
            {
                return "DM2ContentIndexing_CONTENT_TYPE_DateTime";
            }
            else if (input == "LookupMulti")
            {
                return "DM2ContentIndexing_CONTENT_TYPE_LookupMulti";
            }
            else if (input == "LookupType")
            {
                return "DM2ContentIndexing_CONTENT_TYPE_LookupType";
            }
            else if (input == "MultiChoice")
            {
                return "DM2ContentIndexing_CONTENT_TYPE_MultiChoice";
            }
            else if (input == "Note")
            {
                return "DM2ContentIndexing_CONTENT_TYPE_Note";
            }
            else if (input == "Number")
            {
                return "DM2ContentIndexing_CONTENT_TYPE_Number";
			}
			else if(input == "Text")
			{
				return "DM2ContentIndexing_CONTENT_TYPE_Text";
			}
			else if(input == "URL")
			{
				return "DM2ContentIndexing_CONTENT_TYPE_URL";
			}
            else return input;
     }

		/// <summary>
		/// Converts input parameter from a DM2 string type to the MOSS-equivalent string. Defualts to the input if
		/// the match blows up.
		/// </summary>
		/// <param name="input">DM2 String Type</param>
		/// <returns>Moss unicode string. Defaults to type passed in if there's a problem.</returns>
		public static string ConvertDM2TypeToMossType(string input)
		{
			// Inverse of ConvertMossTypeToDM2Type for the same eleven names, so a round trip of
			// any of them returns the original. Any other string, including a bare name such as
			// "Text", passes through unchanged.
			if (input == "DM2ContentIndexing_CONTENT_TYPE_Choice")
			{
				return "Choice";
			}
			else if (input == "DM2ContentIndexing_CONTENT_TYPE_Boolean")
			{
				return "Boolean";
			}
			else if (input == "DM2ContentIndexing_CONTENT_TYPE_Currency")
			{
				return "Currency";
			}
			else if (input == "DM2ContentIndexing_CONTENT_TYPE_DateTime")
			{
				return "DateTime";
			}
			else if (input == "DM2ContentIndexing_CONTENT_TYPE_LookupMulti")
			{
				return "LookupMulti";
			}
			else if (input == "DM2ContentIndexing_CONTENT_TYPE_LookupType")
			{
				return "LookupType";
			}
			else if (input == "DM2ContentIndexing_CONTENT_TYPE_MultiChoice")
			{
				return "MultiChoice";
			}
			else if (input == "DM2ContentIndexing_CONTENT_TYPE_Note")
			{
				return "Note"; 
			}
			else if (input == "DM2ContentIndexing_CONTENT_TYPE_Number")
			{
				return "Number";
			}
			else if (input == "DM2ContentIndexing_CONTENT_TYPE_Text")
			{
				return "Text";
			}
			else if (input == "DM2ContentIndexing_CONTENT_TYPE_URL")
			{
				return "URL";
			}
			else return input;
		}

        /// <summary>
        /// Unlike the string converter, unmatched input is not passed through. Any name outside the
        /// eleven, null included, yields the Undefined member; for example, "User" gives Undefined,
        /// and ParseFieldNode stores that in CVType.
        /// </summary>
        public static int ConvertMossTypetoDM2Enum (string input)
        {
            if (input == "Choice")
            {
                return (int)DM2ContentIndexing_CONTENT_TYPE.DM2ContentIndexing_CONTENT_TYPE_Choice;
        }
            else if (input == "Boolean")
            {
                return (int)DM2ContentIndexing_CONTENT_TYPE.DM2ContentIndexing_CONTENT_TYPE_Boolean;
            }
            else if (input == "Currency")
            {
                return (int)DM2ContentIndexing_CONTENT_TYPE.DM2ContentIndexing_CONTENT_TYPE_Currency;
            }
            else if (input == "DateTime")
            {
                return (int)DM2ContentIndexing_CONTENT_TYPE.DM2ContentIndexing_CONTENT_TYPE_DateTime;
            }
            else if (input == "LookupMulti")
            {
                return (int)DM2ContentIndexing_CONTENT_TYPE.DM2ContentIndexing_CONTENT_TYPE_LookupMulti;
            }
            else if (input == "LookupType")
            {
                return (int)DM2ContentIndexing_CONTENT_TYPE.DM2ContentIndexing_CONTENT_TYPE_LookupType;
            }
            else if (input == "MultiChoice")
            {
                return (int)DM2ContentIndexing_CONTENT_TYPE.DM2ContentIndexing_CONTENT_TYPE_MultiChoice;
            }
            else if (input == "Note")
            {
                return (int)DM2ContentIndexing_CONTENT_TYPE.DM2ContentIndexing_CONTENT_TYPE_Note;
            }
            else if (input == "Number")
            {
                return (int)DM2ContentIndexing_CONTENT_TYPE.DM2ContentIndexing_CONTENT_TYPE_Number;
            }
            else if (input == "Text")
            {
                return (int)DM2ContentIndexing_CONTENT_TYPE.DM2ContentIndexing_CONTENT_TYPE_Text;
            }
            else if (input == "URL")
            {
                return (int)DM2ContentIndexing_CONTENT_TYPE.DM2ContentIndexing_CONTENT_TYPE_URL;
            }
            else return (int)DM2ContentIndexing_CONTENT_TYPE.DM2ContentIndexing_CONTENT_TYPE_Undefined;
        }

        public static string ConvertDM2EnumToMOSSType(int input)
        {
            // Starts empty, but every path through the switch assigns it, so the empty string is
            // never returned.
            string output = "";
            // Undefined and every unlisted value both give "Unknown". So
            // ConvertMossTypetoDM2Enum("User") followed by this method yields "Unknown", not
            // "User".
            switch (input)
            {
                case (int)DM2ContentIndexing_CONTENT_TYPE.DM2ContentIndexing_CONTENT_TYPE_Boolean:
                    output = "Boolean";
                    break;

                case (int)DM2ContentIndexing_CONTENT_TYPE.DM2ContentIndexing_CONTENT_TYPE_Choice:
                    output = "Choice";
                    break;

                case (int)DM2ContentIndexing_CONTENT_TYPE.DM2ContentIndexing_CONTENT_TYPE_Currency:
                    output = "Currency";
                    break;

                case (int)DM2ContentIndexing_CONTENT_TYPE.DM2ContentIndexing_CONTENT_TYPE_DateTime:
                    output = "DateTime";
                    break;

                case (int)DM2ContentIndexing_CONTENT_TYPE.DM2ContentIndexing_CONTENT_TYPE_LookupMulti:
                    output = "LookupMulti";
                    break;

                case (int)DM2ContentIndexing_CONTENT_TYPE.DM2ContentIndexing_CONTENT_TYPE_LookupType:
                    output = "LookupType";
                    break;

                case (int)DM2ContentIndexing_CONTENT_TYPE.DM2ContentIndexing_CONTENT_TYPE_MultiChoice:
                    output = "MultiChoice";
                    break;

                case (int)DM2ContentIndexing_CONTENT_TYPE.DM2ContentIndexing_CONTENT_TYPE_Note:
                    output = "Note";
                    break;

                case (int)DM2ContentIndexing_CONTENT_TYPE.DM2ContentIndexing_CONTENT_TYPE_Number:
                    output = "Number";
                    break;

                case (int)DM2ContentIndexing_CONTENT_TYPE.DM2ContentIndexing_CONTENT_TYPE_Text:
                    output = "Text";
                    break;

                case (int)DM2ContentIndexing_CONTENT_TYPE.DM2ContentIndexing_CONTENT_TYPE_Undefined:
                    output = "Unknown";
                    break;

                case (int)DM2ContentIndexing_CONTENT_TYPE.DM2ContentIndexing_CONTENT_TYPE_URL:
                    output = "URL";
                    break;

                default:
                    output = "Unknown";
                    break;
            }

            return output;
        }

        /// <summary>
        /// Converts Moss Choice Format attribute to DM2 integer entry.
        /// </summary>
        /// <param name="input">attribute value. Expected to be "Dropdown" or "RadioButtons"</param>
        /// <returns>DM2 Enum</returns>
        public static int ConvertMossChoiceFormatToDM2Enum (string input)
        {
            // Besides the two documented values, "ItemCheckBox" maps to the CHECKBOX member;
            // ParseChoiceXMLNode passes that exact string when a MultiChoice field has no Format
            // attribute. Anything else, including null or a different letter case, gives
            // Undefined.
            if (input == "Dropdown")
            {
                return (int)DM2ContentIndexing_CHOICE_FORMAT.DM2ContentIndexing_CHOICE_FORMAT_Dropdown;
            }
            else if (input == "RadioButtons")
            {
                return (int)DM2ContentIndexing_CHOICE_FORMAT.DM2ContentIndexing_CHOICE_FORMAT_RadioButtons;
			}
			else if(input=="ItemCheckBox")
			{
				return (int)DM2ContentIndexing_CHOICE_FORMAT.DM2ContentIndexing_CHOICE_FORMAT_CHECKBOX;
			}
            else return (int)DM2ContentIndexing_CHOICE_FORMAT.DM2ContentIndexing_CHOICE_FORMAT_Undefined;
        }


        public static string ConvertDM2EnumToMossChoiceFormat(int input)
        {
			string output = "";
			// Values outside the listed members give "UnknownChoiceFormat" rather than an empty
			// string.
			switch(input)
			{
				case (int)DM2ContentIndexing_CHOICE_FORMAT.DM2ContentIndexing_CHOICE_FORMAT_Dropdown:
					output = "Dropdown";
					break;
				case (int)DM2ContentIndexing_CHOICE_FORMAT.DM2ContentIndexing_CHOICE_FORMAT_CHECKBOX:
					output = "Dropdown";
					break;
				case (int)DM2ContentIndexing_CHOICE_FORMAT.DM2ContentIndexing_CHOICE_FORMAT_RadioButtons:
					output = "RadioButtons";
					break;
				default:
					output = "UnknownChoiceFormat";
					break;
			}

			return output;
        }
        
        /// <summary>
        /// Only the exact strings "DateOnly" and "DateTime" are recognised. ParseFieldNode feeds it
        /// the Format attribute of DateTime fields, and any other text gives the Undefined member.
        /// </summary>
        public static int ConvertMossDateFormatToDM2Enum(string input)
        {
            if (input == "DateOnly")
            {
                return (int)DM2ContentIndexing_DATE_FORMAT.DM2ContentIndexing_DATE_FORMAT_DateOnly;
            } 
            else if (input == "DateTime")
            {
                return (int)DM2ContentIndexing_DATE_FORMAT.DM2ContentIndexing_DATE_FORMAT_DateTime;
            }
            else return (int)DM2ContentIndexing_DATE_FORMAT.DM2ContentIndexing_DATE_FORMAT_Undefined;
        }


        public static string ConvertDM2EnumToMossDateTimeformat(int input)
        {
			string output = "";
			// The fallback text "UnknownDateformat" differs from the fallbacks of the other
			// enum-to-string methods, so a caller checking for an unknown result must compare
			// against this exact string.
			switch (input)
			{
				case (int)DM2ContentIndexing_DATE_FORMAT.DM2ContentIndexing_DATE_FORMAT_DateOnly:
					output = "DateOnly";
					break;
				case (int)DM2ContentIndexing_DATE_FORMAT.DM2ContentIndexing_DATE_FORMAT_DateTime:
					output = "DateTime";
					break;
				default:
					output = "UnknownDateformat";
					break;
			}

			return output;
        }

        /// <summary>
        /// Used for the Format attribute of URL fields. "Hyperlink" and "Image" are matched
        /// exactly, and anything else gives the member whose name begins with an underscore.
        /// </summary>
        public static int ConvertMossURLFormatToDM2Enum(string input)
        {
            if(input=="Hyperlink")
            {
                return (int)DM2_URL_FORMAT.DM2_URL_FORMAT_Hyperlink;
            } else if (input == "Image")
            {
                return (int)DM2_URL_FORMAT.DM2_URL_FORMAT_Image;
            }
            else return (int)DM2_URL_FORMAT._DM2_URL_FORMAT_Undefined;
        }

        public static string ConvertDM2EnumToMossURLformat(int input)
        {
            string output="";
            // Any value other than the two known members, including that undefined member, yields
            // "UnknownURLFormat".
            switch (input)
            {
                case (int)DM2_URL_FORMAT.DM2_URL_FORMAT_Hyperlink:
                    output = "Hyperlink";
                    break;
                case (int)DM2_URL_FORMAT.DM2_URL_FORMAT_Image:
                    output = "Image";
                    break;
                default:
                    output = "UnknownURLFormat";
                    break;
            }

            return output;
        }

        /// <summary>
        /// The names use the schema's encoded internal form, with _x0020_ standing for a space as
        /// in "Modified_x0020_By". They therefore match a node's Name attribute, not its
        /// DisplayName.
        /// </summary>
        private void initListNames()
        {
            nameList = new List<string>();
            nameList.Add("ContentTypeId");
            nameList.Add("_ModerationComments");
            nameList.Add("FileLeafRef");
            nameList.Add("Modified_x0020_By");
            nameList.Add("Created_x0020_By");
            nameList.Add("File_x0020_Type");
            nameList.Add("HTML_x0020_File_x0020_Type");
            nameList.Add("_SourceUrl");
            nameList.Add("_SharedFileIndex");
            nameList.Add("Title");
            nameList.Add("TemplateUrl");
            nameList.Add("xd_ProgID");
            nameList.Add("xd_Signature");
            nameList.Add("_dlc_Holds");
            nameList.Add("ID");
            nameList.Add("Created");
            nameList.Add("Author");
            nameList.Add("Modified");
            nameList.Add("Editor");
            nameList.Add("_HasCopyDestinations");
            nameList.Add("_CopySource");
            nameList.Add("_ModerationStatus");
            nameList.Add("FileRef");
            nameList.Add("FileDirRef");
            nameList.Add("Last_x0020_Modified");
            nameList.Add("Created_x0020_Date");
            nameList.Add("File_x0020_Size");
            nameList.Add("FSObjType");
            nameList.Add("PermMask");
            nameList.Add("CheckedOutUserId");
            nameList.Add("IsCheckedoutToLocal");
            nameList.Add("CheckoutUser");
            nameList.Add("UniqueId");
            nameList.Add("ProgId");
            nameList.Add("ScopeId");
            nameList.Add("VirusStatus");
            nameList.Add("CheckedOutTitle");
            nameList.Add("_CheckinComment");
            nameList.Add("LinkCheckedOutTitle");
            nameList.Add("_EditMenuTableStart");
            nameList.Add("_EditMenuTableEnd");
            nameList.Add("LinkFilenameNoMenu");
            nameList.Add("LinkFilename");
            nameList.Add("DocIcon");
            nameList.Add("ServerUrl");
            nameList.Add("EncodedAbsUrl");
            nameList.Add("BaseName");
            nameList.Add("FileSizeDisplay");
            nameList.Add("MetaInfo");
            nameList.Add("_Level");
            nameList.Add("_IsCurrentVersion");
            nameList.Add("SelectTitle");
            nameList.Add("SelectFilename");
            nameList.Add("Edit");
            nameList.Add("owshiddenversion");
            nameList.Add("_UIVersion");
            nameList.Add("_UIVersionString");
            nameList.Add("InstanceID");
            nameList.Add("Order");
            nameList.Add("GUID");
            nameList.Add("WorkflowVersion");
            nameList.Add("WorkflowInstanceID");
            nameList.Add("ParentVersionString");
            nameList.Add("ParentLeafName");
            nameList.Add("Combine");
            nameList.Add("RepairDocument");
            nameList.Add("ParentVersionString");
            nameList.Add("Calculated");

            // These are compared with a node's Type attribute, not its Name, and only after the
            // Field has been filled.
            unsupportedSPPTypeNames = new List<string>();
            unsupportedSPPTypeNames.Add("User");
            unsupportedSPPTypeNames.Add("Counter");
            unsupportedSPPTypeNames.Add("CrossProjectLink");
            unsupportedSPPTypeNames.Add("File");
            unsupportedSPPTypeNames.Add("GridChoice");
            unsupportedSPPTypeNames.Add("Guid");
            unsupportedSPPTypeNames.Add("ModStat");
            unsupportedSPPTypeNames.Add("PageSeparator");
            unsupportedSPPTypeNames.Add("Recurrence");
            unsupportedSPPTypeNames.Add("ThreadIndex");
            unsupportedSPPTypeNames.Add("Threading");
            unsupportedSPPTypeNames.Add("UserMulti");
            unsupportedSPPTypeNames.Add("WorkflowEventType");
            unsupportedSPPTypeNames.Add("WorkflowStatus");

        }

        /// <summary>
        /// Parses an xml node for a list mapping and returns a list mapping value. Considers types for error handling.
        /// </summary>
        public bool ParseFieldNode(XmlNode schemaFieldNode,ref bool foundRequiredColumn, ref GALLANIX.Moss.RecordRepository.Field prop, ManagedLogger _logger)
        {
            // Stays true unless the field's Type is in unsupportedSPPTypeNames; ParseChoiceXMLNode
            // also assigns it, but always with true.
            bool shouldCreateColumn = true;
            bool attributeSpecified = false; //sets to whether or not this property has been specified in the xml.
            int attrValueInt = 0;
            float attrValueFloat=0.0F;
            string attrValueString = string.Empty;
            // Reset on every call, so a true left over from an earlier field does not carry into a
            // field that is not required or is skipped.
            foundRequiredColumn = false;
            XmlAttributeCollection xAC = schemaFieldNode.Attributes;
            // Attribute names are unique per element, so at most one attribute can pass the
            // Required test. Both outcomes below end in break, so the loop never handles a second
            // match.
            for (int i = 0; i < xAC.Count; i++)
            {
                // The value must be exactly "TRUE". With "true" or "True" the field counts as not
                // required, and the method returns true without touching prop.
                if (xAC[i].Name == "Required" && xAC[i].Value == "TRUE")
                {
                    bool matchFound = false;
                    // The string indexer gives null when Name is absent, so the .Value access
                    // expects every required field node to carry a Name attribute.
                    string val = schemaFieldNode.Attributes["Name"].Value;
                    // When the name is listed, the break leaves the attribute loop at once, so the
                    // method returns true with foundRequiredColumn still false.
                    if (nameList.Contains(val))
                    {
                        matchFound = true;
                        break;
                    }
                    if (!matchFound)
                    {
                        // From here on, prop is overwritten with this node's values, and the
                        // caller sees the changes through the ref parameter.
                        foundRequiredColumn = true;
                        // Logged before the assignment below, so it shows the name prop held on
                        // entry, not this node's DisplayName.
                        _logger.Log(5, "Property being parsed: {0}", prop.Name);
                        prop.Name = schemaFieldNode.Attributes["DisplayName"].Value;
                        prop.Type = schemaFieldNode.Attributes["Type"].Value;
                        // CVType holds the integer enum value. A Type outside the eleven known
                        // names, such as "User", stores Undefined here.
                        prop.CVType = ConvertMossTypetoDM2Enum(prop.Type);
                        if (prop.Type == "Choice" || prop.Type == "MultiChoice")
                        {
                            // The choice parser always returns true, so this assignment cannot
                            // turn column creation off.
                            shouldCreateColumn = ParseChoiceXMLNode(schemaFieldNode, prop.Type, ref prop);
                        }
                        //just parse the default value. All the parsing will be taken care of. 
                        if (prop.Type == "Currency" || prop.Type == "Number" || prop.Type == "Text" || prop.Type == "Note")
                        {
                            // That call reads only the Default child element; the per-type
                            // attributes are read below.
                            ParseChoiceXMLNodeForDefaultValue(schemaFieldNode, prop.Type, ref prop);
                        }
                        //handle the notecolumn numlines separetely since it's an attribute and not node. 
                        if (prop.Type == "Note")
                        {
                            // TryParse leaves attrValueInt at 0 when NumLines is empty or not an
                            // integer, so NumLines="six" stores 0 lines. The attribute itself must
                            // exist, or the .Value access fails.
                            int.TryParse(schemaFieldNode.Attributes["NumLines"].Value, out attrValueInt);
                            prop.noteColumn.numberOfLines = attrValueInt;
                        }
                        else if (prop.Type == "Text")
                        {
                            // Same rule for MaxLength: MaxLength="255" stores 255, and text that
                            // is not an integer stores 0.
                            int.TryParse(schemaFieldNode.Attributes["MaxLength"].Value, out attrValueInt);
                            prop.textColumn.maxLength = attrValueInt;
                        }

                        if (prop.Type == "Currency" || prop.Type == "Number")
                        {
                          
                            // This scan resets the outer index i and runs over every attribute,
                            // so Min, Max, Decimals and LCID are read wherever they appear. Because it
                            // advances the outer index i, the outer loop ends as soon as this
                            // block and the break below finish.
                            i = 0;
                            while (i < xAC.Count)
                            {
                                // An attribute with an empty value sets attributeSpecified to
                                // false. That clears the matching Specified flag below and skips
                                // Decimals and LCID.
                                attrValueString = xAC[i].Value;
                                _logger.Log(5, "XML value being parsed: {0} for following attribute: {1} under property: {2}", attrValueString, xAC[i].Name, prop.Name);
                                attributeSpecified = !string.IsNullOrEmpty(attrValueString);//attributeSpecified only records whether or not to set the null field in the class.
                                if (xAC[i].Name == "Min")
                                {
                                    if (prop.Type == "Currency")
                                    {
                                        // TryParse yields 0 on bad text while attributeSpecified
                                        // is still true, so Min="abc" records a specified minimum
                                        // of 0, and Min="5" records 5.
                                        float.TryParse(attrValueString, out attrValueFloat);
                                        prop.currencyColumn.currencyMin = attrValueFloat;
                                        prop.currencyColumn.isCurrencyMinSpecified = attributeSpecified;
                                    }
                                    else if (prop.Type == "Number")
                                    {
                                        float.TryParse(attrValueString, out attrValueFloat);
                                        prop.numberColumn.numericMin = attrValueFloat;
                                        prop.numberColumn.isNumericMinSpecified = attributeSpecified;
                                    }
                                }
                                // Max follows the same rules as Min, writing to the currency or
                                // number column according to prop.Type.
                                if (xAC[i].Name == "Max")
                                {
                                    if (prop.Type == "Currency")
                                    {
                                        float.TryParse(attrValueString, out attrValueFloat);
                                        prop.currencyColumn.currencyMax = attrValueFloat;
                                        prop.currencyColumn.isCurrencyMaxSpecified = attributeSpecified;
                                    }
                                    else if (prop.Type == "Number")
                                    {
                                        float.TryParse(attrValueString, out attrValueFloat);
                                        prop.numberColumn.numericMax = attrValueFloat;
                                        prop.numberColumn.isNumericMaxSpecified = attributeSpecified;
                                    }
                                }
                                if (xAC[i].Name == "Decimals" && attributeSpecified)
                                {
                                    // int.Parse throws FormatException on text that is not an
                                    // integer, such as "2.5", unlike the TryParse calls above. The
                                    // value is stored on currencyColumn for both Currency and
                                    // Number fields.
                                    prop.currencyColumn.currencyDecimals = int.Parse(attrValueString);
                                }
                                if (xAC[i].Name == "LCID" && attributeSpecified)
                                {
                                    // Same as Decimals: a non-empty LCID must be an integer, or
                                    // int.Parse throws, and the value goes to currencyColumn for
                                    // either type.
                                    prop.currencyColumn.currencyLCID = int.Parse(attrValueString);
                                }
                                i++;
                            }
                        }
                        if (prop.Type == "DateTime")
                        {
                            // DateTime nodes must carry Format. The raw string is kept alongside
                            // its enum, so "DateOnly" stores the DateOnly member and unrecognised
                            // text stores Undefined.
                            prop.dateTimeColumn.format = schemaFieldNode.Attributes["Format"].Value;
                            prop.dateTimeColumn.cvFormat = MOSSHelper.ConvertMossDateFormatToDM2Enum(prop.dateTimeColumn.format);
                        }
                        if (prop.Type == "URL")
                        {
                            // URL nodes must carry Format as well; for example, "Image" stores the
                            // Image member next to the raw text.
                            prop.urlColumn.format = schemaFieldNode.Attributes["Format"].Value;
                            prop.urlColumn.cvFormat = MOSSHelper.ConvertMossURLFormatToDM2Enum(prop.urlColumn.format);
                        }
                        // Checked last, so an unsupported field still has its name, type and
                        // CVType set when false is returned.
                        if (unsupportedSPPTypeNames.Contains(prop.Type))
                        {
                            shouldCreateColumn = false;
                        }
                        // Ends the attribute loop once the required attribute has been handled.
                        break;

                    }

                }

            }
            // There are three outcomes. True with foundRequiredColumn false means the field is not
            // required or has a listed internal name. True with foundRequiredColumn true means a
            // filled, supported column. False means a filled column of unsupported type.
            return shouldCreateColumn;
        }

        /// <summary>
        /// Parses xmlnode for default value. Used to only settle numbers, text and note column defaults, but now handles currency.
        /// </summary>
        /// <param name="xmlNode">xmlnode for field</param>
        /// <param name="prop">column</param>
        public void ParseChoiceXMLNodeForDefaultValue(XmlNode xmlNode, string fieldType, ref GALLANIX.Moss.RecordRepository.Field prop)
        {
            // Only direct children named "Default" are read. If there are several, each non-empty
            // one overwrites the previous, so the last one wins.
            XmlNodeList xNL = xmlNode.ChildNodes;
            float defaultValue = 0.0F;
            for (int k = 0; k < xNL.Count; k++)
            {
                if (xNL[k].Name == "Default")
                {
                    // An empty default leaves the column's default value and its Specified flag as
                    // they were.
                    if (!string.IsNullOrEmpty(xNL[k].InnerText))
                    {
                        
                        // Dispatch uses prop.Type, so ParseFieldNode must set the type before
                        // making this call.
                        if (prop.Type == "Number" )
                        {
                            // As with Min and Max, unparsable text stores 0 but still marks the
                            // default as specified.
                            float.TryParse(xNL[k].InnerText, out defaultValue);
                            prop.numberColumn.defaultValue = defaultValue;
                            prop.numberColumn.isDefaultValueSpecified = true;
                        }
                        else if (prop.Type == "Text")
                        {
                            // Text and Note defaults are kept verbatim and have no Specified flag.
                            prop.textColumn.defaultValue = xNL[k].InnerText;
                        }
                        else if (prop.Type == "Currency")
                        {
                            float.TryParse(xNL[k].InnerText, out defaultValue);
                            prop.currencyColumn.defaultValue = defaultValue;
                            prop.currencyColumn.isDefaultValueSpecified = true;
                        }
                        else if (prop.Type == "Note")
                        {
                            prop.noteColumn.defaultValue = xNL[k].InnerText;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Parses Xmlnode for a maximum number of choices in a choice and multichoice field.
        /// </summary>
        public bool ParseChoiceXMLNode(XmlNode xmlString, string fieldType, ref GALLANIX.Moss.RecordRepository.Field prop)
        {
            int j = 0;
            XmlNodeList xmlList1 = xmlString.ChildNodes;

            //this for loop pulls the possible choices from "CHOICES", and then adds the default value to customGlobalProperty.
            for (j = 0; j < xmlList1.Count; j++)
            {
                // With several Default children the last one wins. The value is stored as text and
                // is not checked against the CHOICES list.
                if (xmlList1[j].Name == "Default")
                {
                    if (xmlList1[j].InnerText != null)
                    {
                        prop.choiceColumn.defaultChoice = xmlList1[j].InnerText;
                    }
                }
                if (xmlList1[j].Name == "CHOICES")
                {                    
                    // Only CHOICE children are added, in document order. Values are appended to
                    // whatever possibleValues already holds, so duplicates are kept and repeated
                    // calls on the same Field accumulate.
                    XmlNodeList options = xmlList1[j].ChildNodes;
                    for (int k = 0; k < options.Count; k++)
                    {
                        
						if (options[k].Name == "CHOICE")
                        {
							prop.choiceColumn.possibleValues.Add(options[k].InnerText);
                        } 
                    }
                }
            }

            XmlAttributeCollection xmlList2 = xmlString.Attributes;
            
            //this for loop checks for the allowFillInChoices parameter to tell if the choice column has a FillInValue. It then itrerates through each option and sets the column property accordingly. 
            bool formatSet = false;
            // FillInChoice can only set allowFillInChoices to true; any other value leaves the
            // flag as it was.
            for (j = 0; j < xmlList2.Count; j++)
            {
                if (xmlList2[j].Name == "FillInChoice")
                {
                    if (xmlList2[j].Value == "TRUE")
                    {
                        prop.choiceColumn.allowFillInChoices = true;
                    }

                }
                if (xmlList2[j].Name == "Format")
                {
                    prop.choiceColumn.uiFormat = xmlList2[j].Value;
                    // The raw Format text is kept in uiFormat. "Dropdown" gives the Dropdown
                    // member, and unmatched text gives Undefined.
                    prop.choiceColumn.cvFormat = MOSSHelper.ConvertMossChoiceFormatToDM2Enum(prop.choiceColumn.uiFormat);
                    formatSet = true;
                }
            }
            //default multichoice to be a checkbox.
            if (!formatSet && fieldType == "MultiChoice")
            {
                //multichoice is default to 'checkbox.' 
                prop.choiceColumn.uiFormat = "ItemCheckBox";//Default MossTemplate type for a MultiChoice
                // This yields the CHECKBOX member. A Choice field with no Format keeps whatever
                // uiFormat and cvFormat it already had.
                prop.choiceColumn.cvFormat = MOSSHelper.ConvertMossChoiceFormatToDM2Enum(prop.choiceColumn.uiFormat);
            }
            // Always true, so this method never rejects a choice field.
            return true;
       }

    }
}
