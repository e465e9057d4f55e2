/*
 * Restores a SharePoint list's columns and their settings from a flat hashtable of string keys
 * such as "Field_{i}_Title", and restores list or document alerts from keys such as
 * "ListAlert_{i}_Type". AddListMetaData reads the field count and may set up content types first.
 * It then walks each field index, creating missing columns by type and recording each new internal
 * name in m_htFieldInternalNames under the old name joined to the list ID, before applying
 * type-specific settings. Calculated columns are collected during the loop and saved again after
 * it, and only then are workflows restored. addAlert uses alertType to choose between list and
 * document keys, then adds each alert to the matching site user.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using System.Collections.Generic;
using System.Collections;
using System.Globalization;
using System.Diagnostics;

namespace SP2K3DocServer
{
	public partial class SPRestore : SPDocInterface.ISPRestore
	{

		// Restores the fields and metadata 
		// to the Document library list
		private int AddListMetaData(ref string errExceptionMsg, SPList list, Hashtable htCachedMetaData, int listType, string workflowAssociation)
		{
			// Is the field new to the list
			bool blnNewField = true;
			// List of SPField. Used to store the
			// newly created SPCalculatedField.
			// This is to workaround SharePoint
			// bug where the Calculated Column cannot
			// reference another calculated column
			List<SPField> lstCalculated = new List<SPField>();

			// No. of columns
			int iTotalFields = 0;

			// Get the no. of fields
			string strTotalFields = (string)htCachedMetaData["TotalFields"];
			// TotalFields bounds the Field_{i}_* loop; Convert.ToInt32 on non-numeric text throws
			// FormatException here, outside any try, so it reaches the caller.
			if (strTotalFields != null) 
			{
				// TotalFields
				iTotalFields = Convert.ToInt32(strTotalFields);
			}
			else
			{
				// -1 is this method's failure code, returned before the list is touched; 0 is
				// returned at the end.
				return -1;
			}

			// Stays false if IsEnableUpdateOfDefaultUserFields throws, because the catch below is
			// empty; when true, existing User-typed fields are revisited instead of skipped.
			bool blnEnableSharedFields = false;

			try
			{
				// Check if user wants
				// to update default user fields
				blnEnableSharedFields = IsEnableUpdateOfDefaultUserFields();
			}
			catch{}
			
			// Set once AddContentTypes returns 0, either here or from the ContentType field in the
			// loop; it stops a second AddContentTypes call and makes every later processed field
			// get DelinkFieldFromContentType.
			bool blnContentTypeSet = false;

			string strContentTypeSet;
			try
			{
				// Get Content Type value
				strContentTypeSet = (string)htCachedMetaData["IsContentTypeSet"];

				// Only the exact lower-case string "true" enables this path.
				if(strContentTypeSet != null)
				{
					// If Content Types are set
					if(strContentTypeSet == "true")
					{
						// Get Content Type field Id. 
						// We need this because this field
						// already exists in the document library
						// and so we don't have to add it again.
						strContentTypeSet = (string)htCachedMetaData["ContentTypeFieldId"];

						if(strContentTypeSet != null)
						{
							// The stored ContentTypeFieldId is passed in the same position where
							// the loop passes its field index i.
							int iContentTypeFieldId = Convert.ToInt32(strContentTypeSet);

							// Adding Content Type to List
							if(AddContentTypes(ref errExceptionMsg, list, htCachedMetaData, iContentTypeFieldId) == 0)
							{
								// Content Type successfully added
								blnContentTypeSet = true;
							}
							else
								ManagedLogging.EvEventLogger.Instance.DebugLvl(3, ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name), errExceptionMsg);

						}
					}
				}
			}
			catch { }

			//Variables for array keys
			string strFieldTitle = "";
			// These locals are reused across iterations; strFieldTitle serves as a scratch key
			// builder for many keys, not only titles.
			string strFieldShowTitle = "";
			string strFieldInternalName = "";
			string strFieldType = "";
			string strFieldDescription = "";
			string strFieldDefaultValue = "";
			string strFieldDefaultFormula = "";
			string strFieldBool = "";

			// Reassigned from the Required key before each new field is created, so a value left
			// from an earlier field is never used.
			bool blnFieldRequired = false;
			bool blnLookUp = false;
			// Makes AddRatingFeature run at most once per list even when several of the four
			// rating columns are present; once it is set, later rating columns fall through to
			// ordinary field processing.
			bool blnRatingField = false;

			// Each index i names one field through keys "Field_{i}_..."; a missing Title,
			// InternalName, TypeAsString or Required key skips just that index with continue.
			for (int i = 0; i < iTotalFields; i++)
			{
				// Exceptions anywhere in one field are logged by the catch at the end of this body
				// and the loop moves on, but a failed Update inside a type branch returns -1 and
				// ends the whole restore, skipping later fields, the deferred calculated saves and
				// workflows.
				try 
				{
					// True only for User-typed fields, which is what lets an already existing
					// field be revisited when shared field updates are enabled.
					bool blnLookUpField = false;

					strFieldTitle  = String.Format("Field_{0}_Title", i);
					strFieldShowTitle = (string)htCachedMetaData[strFieldTitle];
					if (strFieldShowTitle == null ) 
					{
						continue;
					}
					// Titles and internal names are stored HTML-encoded and must be decoded before
					// they are compared with the list's fields.
					strFieldShowTitle = SPEncode.HtmlDecode(strFieldShowTitle);

					strFieldTitle = String.Format("Field_{0}_InternalName", i);
					strFieldInternalName = (string)htCachedMetaData[strFieldTitle];

					if ( strFieldInternalName == null) 
					{
						continue;
					}
					
					strFieldInternalName = SPEncode.HtmlDecode(strFieldInternalName);

					// Don't add Content Type again (where Field name = ContentType),
					// if we have already added it before
					if(strFieldInternalName == "ContentType" && (!blnContentTypeSet))
					{
						// Adding Content Types to List
						if(AddContentTypes(ref errExceptionMsg, list, htCachedMetaData, i) == 0)
						{
							// Content Types successfully added
							blnContentTypeSet = true;
						}
						else
							ManagedLogging.EvEventLogger.Instance.DebugLvl(3, ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name), errExceptionMsg);
	
						// Whether or not AddContentTypes succeeded, this index goes no further, so
						// the ContentType column is never created through the generic path below.
						continue;
					}
					//Since V2 AverageRating and Rating Count cannot exist unless enable ratings and the fields are automatically created so we dont need them..we need to enableRatings on the list instead
					else if ((strFieldInternalName.ToLower() == "averagerating" || strFieldInternalName.ToLower() == "ratingcount" ||
						strFieldInternalName.ToLower() == "rating_x0020__x0028_0_x002d_5_x0029_" || strFieldInternalName.ToLower() == "number_x0020_of_x0020_ratings") && (!blnRatingField))
					{
						// The field index is handed to AddRatingFeature; a negative result is only
						// logged, and the flag is set either way, so enabling ratings is not
						// retried.
						if(AddRatingFeature(ref errExceptionMsg, list, htCachedMetaData, i) < 0)
						{
							ManagedLogging.EvEventLogger.Instance.DebugLvl(3, ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name), "Failed to Enable Rating Feature");
							ManagedLogging.EvEventLogger.Instance.DebugLvl(3, ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name), errExceptionMsg);
						}

						blnRatingField = true;

						continue;
					}
					//For Direct Access Backup we have to ignore all out of the box fields, for Non Direct Access Backup we need to ignore some fields from the original backup
					if((string)htCachedMetaData["DirectAccessBackup"] == "True")
					{
						// Applies only when DirectAccessBackup is exactly "True"; such columns,
						// whose titles are still in "$Resources:" form, are neither created nor
						// updated.
						if(strFieldShowTitle.StartsWith("$Resources:"))
							continue;
					}

					// Decides from both the title and the internal name whether the column is
					// missing; missing ones are created below, existing ones are only revisited in
					// the User case.
					blnNewField = IsNewField(list, strFieldShowTitle, strFieldInternalName);
					
					strFieldTitle  = String.Format("Field_{0}_TypeAsString", i);
					strFieldType = (string)htCachedMetaData[strFieldTitle];

					if ( strFieldType == null) 
					{
						continue;
					}

					// Case-insensitive match against the enum name, so "User" and "user" both
					// qualify.
					if (strFieldType.ToLower() == SPFieldType.User.ToString().ToLower())
						blnLookUpField = true;

					SPField splookup = null;

					// An existing column is left untouched unless it is a User field and shared
					// field updates are enabled; for example, an existing Text column continues
					// here, while an existing User column with the setting on skips creation and
					// goes straight to property updates.
					if ( blnNewField == false && (blnLookUpField == false || blnEnableSharedFields == false) ) 
					{
						continue;
					}

					if( blnNewField == true)
					{

						// Any stored value other than exactly "False" makes the new field
						// required; "false" in lower case yields true.
						strFieldTitle  = String.Format("Field_{0}_Required", i);
						strFieldBool = (string)htCachedMetaData[strFieldTitle];
						if (strFieldBool == null) 
						{
							continue;
						}
						if (strFieldBool == "False") 
						{
							blnFieldRequired = false;
						}
						else
						{
							blnFieldRequired = true;
						}

						// Enum.Parse is case-sensitive and sits outside the inner try, so an
						// unknown type name throws to the outer catch, which logs the field and
						// moves on.
						SPFieldType spftLookupObj = (SPFieldType)Enum.Parse(typeof(SPFieldType), strFieldType);

						// Create new SPField using
						// appropriate function
						try
						{
							// The old internal name is passed to AddLookup as the name and the
							// field is fetched by it; only then is Title set to the display title,
							// so the internal name SharePoint derives at creation comes from the
							// old internal name.
							if (strFieldType == "Lookup") 
							{
								strFieldTitle  = String.Format("Field_{0}_LookupList", i);
								// The stored target list GUID; a malformed string makes new Guid
								// throw, and the inner catch skips the field.
								string csGUIDLookup = (string)htCachedMetaData[strFieldTitle];

								if (csGUIDLookup == null) 
								{
									continue;
								}
															
								string str = list.Fields.AddLookup(strFieldInternalName,
									new Guid(csGUIDLookup),
									blnFieldRequired);
																
								splookup = list.Fields[strFieldInternalName];
								splookup.Title = strFieldShowTitle;
							}
							else if (strFieldType == "Calculated") 
							{
								// Created under its display title with no formula yet; the formula
								// is set in the Calculated branch below and saved with the other
								// calculated columns after the loop.
								string fcstr = list.Fields.Add(strFieldShowTitle ,spftLookupObj ,blnFieldRequired);

								splookup = list.Fields[strFieldShowTitle];
							}
							else 
							{
								// For a stored type of Invalid nothing is created here; the
								// mapping is recorded and the index ends with continue, so none of
								// the property settings below are applied.
								if (spftLookupObj == SPFieldType.Invalid) 
								{
									// Get the Internal Field Name
									// that SharePoint assigned
									// to that Site Column
									VerifyIfFieldExists(ref list, strFieldInternalName, strFieldShowTitle);
									splookup = list.Fields[strFieldShowTitle];

									// to be used in case of Mapping Existing Library
									strFieldInternalName += ":";
									strFieldInternalName = strFieldInternalName + list.ID.ToString();
									// Hashtable.Add throws on a duplicate key, for example the
									// same internal name restored twice into one list; the inner
									// catch then skips the field.
									m_htFieldInternalNames.Add(strFieldInternalName, splookup.InternalName);

									continue;

								}
								else
								{
									// Now that we don't have an actual SPField,
									// we need to create the field using XML Schema
									AddFieldAsXml(list, strFieldInternalName, strFieldShowTitle, spftLookupObj, blnFieldRequired);
							
									splookup = list.Fields[strFieldShowTitle];
								}
							}

							// to be used in case of Mapping Existing Library or making a lookup to the mapped library
							strFieldInternalName += ":";
							// The key is the old internal name, a colon and list.ID, and the value
							// is the internal name SharePoint actually assigned, so one old name
							// can map differently in different lists.
							strFieldInternalName = strFieldInternalName + list.ID.ToString();
							m_htFieldInternalNames.Add(strFieldInternalName, splookup.InternalName);
						}
						catch(Exception excepInternal)
						{
							// Any creation failure, including a duplicate mapping key, skips this
							// field without logging or touching errExceptionMsg.
							Exception excepNull = excepInternal;
							continue;
						}
						
						// Commits the newly created field before it is fetched again below.
						splookup.Update();
					}

					// Both new and existing fields are re-fetched by display title, so the
					// settings below apply to a fresh object; if no field has this title, the
					// exception is logged by the outer catch.
					splookup = list.Fields[strFieldShowTitle];

					/// Update other attributes belonging to the SPField
					/// These are customizable for each Field Type
					bool blnFieldDescription = false;
					// The two flags mark that a type branch has already set and saved the
					// description and default; blnCalculatedType suppresses the generic Update so
					// calculated columns are saved only after the loop.
					bool blnFieldDefaultValue = false;
					bool blnCalculatedType = false;

					strFieldDescription = String.Format("Field_{0}_Description", i);
					strFieldDescription = (string)htCachedMetaData[strFieldDescription];

					// Description, default value and default formula may be absent; the type
					// branches assign them only when present, while the generic path at the end
					// assigns them as they are.
					strFieldDescription = SPEncode.HtmlDecode(strFieldDescription);

					strFieldDefaultValue = String.Format("Field_{0}_DefaultValue", i);
					strFieldDefaultValue = (string)htCachedMetaData[strFieldDefaultValue];

					strFieldDefaultValue = SPEncode.HtmlDecode(strFieldDefaultValue);

					strFieldDefaultFormula = String.Format("Field_{0}_DefaultFormula", i);
					strFieldDefaultFormula = (string)htCachedMetaData[strFieldDefaultFormula];

					strFieldDefaultFormula = SPEncode.HtmlDecode(strFieldDefaultFormula);
					
					
					// Both types are cast to SPFieldMultiChoice, which works because SPFieldChoice
					// derives from it.
					if (strFieldType == "Choice" || strFieldType == "MultiChoice") 
					{
						SPFieldMultiChoice spfnm = (SPFieldMultiChoice)splookup;

						// A missing TotalChoices key gives Convert.ToInt32(null) = 0, so no
						// choices are added; stored choices are appended to the field's existing
						// list.
						int iTotalChoice = Convert.ToInt32((string)htCachedMetaData[String.Format("Field_{0}_TotalChoices", i)]);
						
						string csKey = "";
						string csChoice = "";

						for (int j = 0; j < iTotalChoice; j++) 
						{
							csKey = String.Format("Field_{0}_Choice_{1}", i, j);
							csChoice = (string)htCachedMetaData[csKey];

							if (csChoice != null)
							{
								spfnm.Choices.Add(SPEncode.HtmlDecode(csChoice));
							}
						}

						// Fill in Choice Option
						strFieldTitle  = String.Format("Field_{0}_FillInChoice", i);
						string csFillInChoice = (string)htCachedMetaData[strFieldTitle];
						if (csFillInChoice != null)
						{
							// Only the exact value "True" enables fill-in; any other stored value
							// turns it off.
							if (csFillInChoice == "True")
								spfnm.FillInChoice = true;
							else
								spfnm.FillInChoice = false;
						}
						
						// Edit Format Option - for dropdown Choices
						string  strFieldEditFormat = String.Format("Field_{0}_EditFormat", i);
						string csEditFormat = (string)htCachedMetaData[strFieldEditFormat];

						if(csEditFormat != null)
						{
							SPChoiceFormatType scEditFormat = (SPChoiceFormatType)Enum.Parse(typeof(SPChoiceFormatType), csEditFormat);

							// EditFormat exists only on SPFieldChoice, so for MultiChoice the
							// stored format is parsed but ignored, though a bad value still throws
							// from Enum.Parse.
							if(spfnm as SPFieldChoice != null)
								((SPFieldChoice)spfnm).EditFormat = scEditFormat;
						}

						if (strFieldDescription != null) 
						{
							spfnm.Description = strFieldDescription;
						}

						if (strFieldDefaultValue != null) 
						{
							spfnm.DefaultValue = strFieldDefaultValue;
						}

						if (strFieldDefaultFormula != null) 
						{
							spfnm.DefaultFormula = strFieldDefaultFormula;
						}

						// Both set, so the generic description/default assignment and Update at
						// the end of the iteration are skipped.
						blnFieldDescription = true;
						blnFieldDefaultValue = true;

						try 
						{
							// A failure here ends the whole method with -1 and the exception text
							// in errExceptionMsg.
							spfnm.Update();
						}
						catch (Exception excepT)
						{
							errExceptionMsg = excepT.ToString();
							return -1;
						}
					}

					if (strFieldType == "URL") 
					{
						SPFieldUrl sFieldURL = (SPFieldUrl)splookup;

						//Display Format option
						string csURLFormat = String.Format("Field_{0}_DisplayFormat", i);
						csURLFormat = (string)htCachedMetaData[csURLFormat];

						// Description and Update happen only when the DisplayFormat key exists;
						// otherwise the flag stays false and the generic path at the end sets the
						// description and default and saves.
						if (csURLFormat != null)
						{
							// Any value other than "Image" or "Hyperlink" leaves the format
							// unchanged but the field is still saved.
							if (csURLFormat == "Image")
							{
								sFieldURL.DisplayFormat = SPUrlFieldFormatType.Image;
							}
							else if (csURLFormat == "Hyperlink")
							{
								sFieldURL.DisplayFormat = SPUrlFieldFormatType.Hyperlink;
							}

							if (strFieldDescription != null) 
							{
								sFieldURL.Description = strFieldDescription;
							}
							
							blnFieldDescription = true;

							try
							{
								sFieldURL.Update();
							}
							catch (Exception excepT)
							{
								errExceptionMsg = excepT.ToString();
								return -1;
							}
						}
					}

					if (strFieldType == "Lookup") 
					{
						SPFieldLookup sLookupObj = (SPFieldLookup)splookup;

						//Lookup Field option
						string csFieldLook = String.Format("Field_{0}_LookupField", i);
						csFieldLook = (string)htCachedMetaData[csFieldLook];

						//Update AllowMultiValues Flag.. and Unlimitedlenght
						UpdateLookupField(sLookupObj, htCachedMetaData, i);

						if (csFieldLook != null)
						{
							sLookupObj.LookupField = csFieldLook;

							if (strFieldDescription != null) 
							{
								sLookupObj.Description = strFieldDescription;
							}

							blnFieldDescription = true;

							try
							{
								sLookupObj.Update();
							}
							catch (Exception excepT)
							{
								errExceptionMsg = excepT.ToString();
								return -1;
							}
						}
					}

					if (strFieldType == "Calculated") 
					{
						// Each option is applied only when its key exists; an Enum.Parse failure
						// throws to the outer catch before the field joins lstCalculated, so its
						// formula is never saved.
						SPFieldCalculated sCalcObj = (SPFieldCalculated)splookup;

						//Formula option
						string csFormula = String.Format("Field_{0}_Formula", i);
						csFormula = (string)htCachedMetaData[csFormula];

						if (csFormula != null)
						{
							sCalcObj.Formula = SPEncode.HtmlDecode(csFormula);
						}

						//Currency option
						string csCurrencyKey = String.Format("Field_{0}_Currency", i);
						string  strFieldCurrency = (string)htCachedMetaData[csCurrencyKey];

						if(strFieldCurrency != null)
						{
							SPCurrencyFieldFormats scCurrency = (SPCurrencyFieldFormats)Enum.Parse(typeof(SPCurrencyFieldFormats), strFieldCurrency);
							sCalcObj.Currency = scCurrency;
						}

						//Date Time Format option
						string csDateFormatKey = String.Format("Field_{0}_DateFormat", i);
						string  strFieldDateFormat = (string)htCachedMetaData[csDateFormatKey];

						if(strFieldDateFormat != null)
						{
							SPDateTimeFieldFormatType spdFormat = (SPDateTimeFieldFormatType)Enum.Parse(typeof(SPDateTimeFieldFormatType), strFieldDateFormat);
							sCalcObj.DateFormat = spdFormat;
						}

						//Display Format option
						string csDispEvalKey = String.Format("Field_{0}_DisplayFormat", i);
						string csFieldLook = (string)htCachedMetaData[csDispEvalKey];

						if (csFieldLook != null)
						{
							SPNumberFormatTypes spNumberFormat = (SPNumberFormatTypes)Enum.Parse(typeof(SPNumberFormatTypes), csFieldLook);
							sCalcObj.DisplayFormat = spNumberFormat;
						}

						//Output Type option
						string csOutputTypeKey = String.Format("Field_{0}_OutputType", i);
						string  strFieldOutputType = (string)htCachedMetaData[csOutputTypeKey];

						if(strFieldOutputType != null)
						{
							SPFieldType spfOutputType = (SPFieldType)Enum.Parse(typeof(SPFieldType), strFieldOutputType);
							sCalcObj.OutputType = spfOutputType;
						}

						// Show As Percent option
						// This is only supported for OutputTypes: Integer, Double, Currency
						string  csShowAsPercent = String.Format("Field_{0}_ShowAsPercentage", i);
						csShowAsPercent = (string)htCachedMetaData[csShowAsPercent];
					
						if(csShowAsPercent != null)
						{
							try
							{
								// The value is written only when it differs;
								// ArgumentOutOfRangeException is swallowed so the remaining
								// settings still apply.
								if(csShowAsPercent == "False") 
								{
									if(sCalcObj.ShowAsPercentage == true)
										sCalcObj.ShowAsPercentage = false;
								}
								else
								{
									if(sCalcObj.ShowAsPercentage == false)
										sCalcObj.ShowAsPercentage = true;
								}
							}
							catch(ArgumentOutOfRangeException argException)
							{
								string strArgEx = argException.ToString();
							}
						}

						
						// Mark this Calculated Field Object    
						// to be updated at a later stage, 
						// because we the other Calculated Fields
						// are not ready yet.
						// Workaround for SharePoint Bug, 
						// where SPCalculatedField cannot refer 
						// to another SPCalculatedField
						// So we need to update it later.

						try
						{
							// The field's description and default are still assigned by the
							// generic path, but on this same object, so they are saved with it in
							// the deferred pass after the loop.
							blnCalculatedType = true;
							lstCalculated.Add(sCalcObj);
						}
						catch (Exception excepT)
						{
							errExceptionMsg = excepT.ToString();
							return -1;
						}
					}

					if (strFieldType == "Currency") 
					{
						SPFieldCurrency sCurrencyObj = (SPFieldCurrency)splookup;

						//Currency option
						string csCurrencyKey = String.Format("Field_{0}_Currency", i);
						string  strFieldCurrency = (string)htCachedMetaData[csCurrencyKey];

						if(strFieldCurrency != null)
						{
							SPCurrencyFieldFormats scCurrency = (SPCurrencyFieldFormats)Enum.Parse(typeof(SPCurrencyFieldFormats), strFieldCurrency);
							sCurrencyObj.Currency = scCurrency;
						}

						//Display Format option
						string csDispEvalKey = String.Format("Field_{0}_DisplayFormat", i);
						string csFieldLook = (string)htCachedMetaData[csDispEvalKey];

						if (csFieldLook != null)
						{
							SPNumberFormatTypes spNumberFormat = (SPNumberFormatTypes)Enum.Parse(typeof(SPNumberFormatTypes), csFieldLook);
							sCurrencyObj.DisplayFormat = spNumberFormat;
						}

						//Maximum Value option
						strFieldTitle  = String.Format("Field_{0}_MaximumValue", i);
						string csStrMaxVal = (string)htCachedMetaData[strFieldTitle];

						if (csStrMaxVal != null)
						{
							double dblMaxVal;

							// Fix for Bug where SharePoint default max float value
							// is not System.Double.MaxValue
							try 
							{
								// Text that overflows a double is clamped to Double.MaxValue;
								// non-numeric text throws FormatException instead, which the outer
								// catch logs as a failed field.
								dblMaxVal = Convert.ToDouble(csStrMaxVal);
							}
							catch (System.OverflowException e)
							{
								String overflowMessage = e.ToString();
								dblMaxVal = System.Double.MaxValue;
							}
							
							sCurrencyObj.MaximumValue = dblMaxVal;
						}

						//Min Value option
						strFieldTitle  = String.Format("Field_{0}_MinimumValue", i);
						string csStrMinVal = (string)htCachedMetaData[strFieldTitle];

						if (csStrMinVal != null)
						{
							double dblMinVal;

							// Fix for Bug where SharePoint default min float value
							// is not System.Double.MinValue
							try 
							{
								// Overflowing text is clamped to Double.MinValue, mirroring the
								// maximum above.
								dblMinVal = Convert.ToDouble(csStrMinVal);
							}
							catch (System.OverflowException e)
							{
								String overflowMessage = e.ToString();
								dblMinVal = System.Double.MinValue;
							}
							

							sCurrencyObj.MinimumValue = dblMinVal;
						}

						if (strFieldDescription != null) 
						{
							sCurrencyObj.Description = strFieldDescription;
						}

						//Dafult Value option
						string csDefValue = String.Format("Field_{0}_CurrencyDefaultValue", i);
						csDefValue = (string)htCachedMetaData[csDefValue];

						if (csDefValue != null)
						{
							// Currency uses its own CurrencyDefaultValue key rather than the
							// generic DefaultValue key, which this branch never applies.
							sCurrencyObj.DefaultValue = csDefValue;
						}

						if (strFieldDefaultFormula != null) 
						{
							sCurrencyObj.DefaultFormula = strFieldDefaultFormula;
						}

						blnFieldDescription = true;
						blnFieldDefaultValue = true;

						try 
						{
							sCurrencyObj.Update();
						}
						catch (Exception excepT)
						{
							errExceptionMsg = excepT.ToString();
							return -1;
						}
					}

					if (strFieldType == "GridChoice") 
					{
						// The cast fails, and the outer catch logs the field, if the column is not
						// an SPFieldRatingScale.
						SPFieldRatingScale sRatingObj = (SPFieldRatingScale)splookup;
						string strGridKey;
						string strGridValue;

						//Grid End Number option
						strGridKey = String.Format("Field_{0}_GridEndNumber", i);
						strGridValue = (string)htCachedMetaData[strGridKey];

						if (strGridValue != null)
						{
							sRatingObj.GridEndNumber = Convert.ToInt32(strGridValue);
						}

						//Grid Start Number option
						strGridKey = String.Format("Field_{0}_GridStartNumber", i);
						strGridValue = (string)htCachedMetaData[strGridKey];

						if (strGridValue != null)
						{
							sRatingObj.GridStartNumber = Convert.ToInt32(strGridValue);
						}

						//Grid N/A option text option
						strGridKey = String.Format("Field_{0}_GridNAOptionText", i);
						strGridValue = (string)htCachedMetaData[strGridKey];

						if (strGridValue != null)
						{
							sRatingObj.GridNAOptionText = strGridValue;
						}

						//Grid Range Low option
						strGridKey = String.Format("Field_{0}_GridTextRangeLow", i);
						strGridValue = (string)htCachedMetaData[strGridKey];

						if (strGridValue != null)
						{
							sRatingObj.GridTextRangeLow = strGridValue;
						}

						//Grid Range Middle option
						strGridKey = String.Format("Field_{0}_GridTextRangeAverage", i);
						strGridValue = (string)htCachedMetaData[strGridKey];

						if (strGridValue != null)
						{
							sRatingObj.GridTextRangeAverage = strGridValue;
						}

						//Grid Range High option
						strGridKey = String.Format("Field_{0}_GridTextRangeHigh", i);
						strGridValue = (string)htCachedMetaData[strGridKey];

						if (strGridValue != null)
						{
							sRatingObj.GridTextRangeHigh = strGridValue;
						}

						// A missing TotalGridChoices key gives 0, so no grid choices are added.
						int iTotalGridChoice = Convert.ToInt32((string)htCachedMetaData[String.Format("Field_{0}_TotalGridChoices", i)]);

						string csKey = "";
						string csChoice = "";
							
						for (int j = 0; j < iTotalGridChoice; j++) 
						{
							csKey = String.Format("Field_{0}_GridChoice_{1}", i, j);
							csChoice = (string)htCachedMetaData[csKey];

							if (csChoice != null)
							{
								sRatingObj.Choices.Add(SPEncode.HtmlDecode(csChoice));
							}
						}

						try
						{
							sRatingObj.Update();
						}
						catch (Exception excepT) 
						{
							errExceptionMsg = excepT.ToString();
							return -1;
						}
					}


					if (strFieldType == "Number") 
					{
						SPFieldNumber sNumberObj = (SPFieldNumber)splookup;

						//Display Format option
						strFieldBool = String.Format("Field_{0}_DisplayFormat", i);
						string csFieldLook = (string)htCachedMetaData[strFieldBool];

						if (csFieldLook != null)
						{
							SPNumberFormatTypes spNumberFormat = (SPNumberFormatTypes)Enum.Parse(typeof(SPNumberFormatTypes), csFieldLook);
							sNumberObj.DisplayFormat = spNumberFormat;
						}

						//Maximum Value option
						strFieldTitle  = String.Format("Field_{0}_MaximumValue", i);
						string csStrMaxVal = (string)htCachedMetaData[strFieldTitle];

						if (csStrMaxVal != null)
						{
							double dblMaxVal;

							// Fix for Bug where SharePoint default max float value
							// is not System.Double.MaxValue
							try 
							{
								dblMaxVal = Convert.ToDouble(csStrMaxVal);
							}
							catch (System.OverflowException e)
							{
								String overflowMessage = e.ToString();
								dblMaxVal = System.Double.MaxValue;
							}
							
							// Same overflow clamping as for currency columns.
							sNumberObj.MaximumValue = dblMaxVal;
						}

						//Min Value option
						strFieldTitle  = String.Format("Field_{0}_MinimumValue", i);
						string csStrMinVal = (string)htCachedMetaData[strFieldTitle];

						if (csStrMinVal != null)
						{
							double dblMinVal;

							// Fix for Bug where SharePoint default min float value
							// is not System.Double.MinValue
							try 
							{
								dblMinVal = Convert.ToDouble(csStrMinVal);
							}
							catch (System.OverflowException e)
							{
								String overflowMessage = e.ToString();
								dblMinVal = System.Double.MinValue;
							}
							

							sNumberObj.MinimumValue = dblMinVal;
						}

						string  csShowAsPercent = String.Format("Field_{0}_ShowAsPercentage", i);
						csShowAsPercent = (string)htCachedMetaData[csShowAsPercent];
					
						if(csShowAsPercent != null)
						{
							try
							{
								if(csShowAsPercent == "False") 
								{
									// Unlike the calculated branch, the value is written without
									// first checking the current setting.
									sNumberObj.ShowAsPercentage = false;
								}
								else
								{
									sNumberObj.ShowAsPercentage = true;
								}
							}
							catch(ArgumentOutOfRangeException argException)
							{
								string strArgEx = argException.ToString();
							}
						}

						if (strFieldDescription != null) 
						{
							sNumberObj.Description = strFieldDescription;
						}

						if (strFieldDefaultValue != null) 
						{
							sNumberObj.DefaultValue = strFieldDefaultValue;
						}

						if (strFieldDefaultFormula != null) 
						{
							sNumberObj.DefaultFormula = strFieldDefaultFormula;
						}

						blnFieldDescription = true;
						blnFieldDefaultValue = true;

						try 
						{
							sNumberObj.Update();
						}
						catch (Exception excepT) 
						{
							errExceptionMsg = excepT.ToString();
							return -1;
						}
					}

					if (strFieldType == "Text" || strFieldType == "Note") 
					{
						// Single-line text is handled here; multi-line columns go to
						// SetMultiLineTextFieldProperties, whose result is ignored and which
						// leaves both flags unset, so the generic path also sets their description
						// and default and saves them.
						if (splookup is SPFieldText) 
						{
							SPFieldText sTextObj = (SPFieldText)splookup;
											
							//Max Length option
							strFieldType = String.Format("Field_{0}_MaxLength", i);
							// The type variable now holds the MaxLength key, so none of the later
							// type checks match for this field, and only the generic path at the
							// end still runs.
							string csFieldMax = (string)htCachedMetaData[strFieldType];

							if (csFieldMax != null)
							{
								// Set Max Length for Text
								sTextObj.MaxLength = Convert.ToInt32(csFieldMax);
							}

							if (strFieldDescription != null) 
							{
								sTextObj.Description = strFieldDescription;
							}

							if (strFieldDefaultValue != null) 
							{
								sTextObj.DefaultValue = strFieldDefaultValue;
							}

							if (strFieldDefaultFormula != null) 
							{
								sTextObj.DefaultFormula = strFieldDefaultFormula;
							}

							blnFieldDescription = true;
							blnFieldDefaultValue = true;


							try 
							{
								sTextObj.Update();
							}
							catch (Exception excepT) 
							{
								errExceptionMsg = excepT.ToString();
								return -1;
							}	
						}

						if (splookup is SPFieldMultiLineText) 
						{
							SetMultiLineTextFieldProperties(ref errExceptionMsg, htCachedMetaData, ref splookup, i);
						}
					}

					if (strFieldType == "DateTime") 
					{
						SPFieldDateTime sDateTimeObj = (SPFieldDateTime)splookup;

						//Date Format option
						strFieldBool = String.Format("Field_{0}_DisplayFormat", i);
						string csFieldLook = (string)htCachedMetaData[strFieldBool];

						if (csFieldLook != null)
						{
							SPDateTimeFieldFormatType spDateTimeFormat = (SPDateTimeFieldFormatType)Enum.Parse(typeof(SPDateTimeFieldFormatType), csFieldLook);
							sDateTimeObj.DisplayFormat = spDateTimeFormat;
						}

						//Calendar Type option
						string key = String.Format("Field_{0}_CalendarType", i);
						string val = (string)htCachedMetaData[key];

						if(val != null)
						{
							// Enum.Parse throws on an unknown calendar name and the outer catch
							// logs the field, abandoning its remaining settings.
							SPCalendarType spCal = (SPCalendarType)Enum.Parse(typeof(SPCalendarType), val);
							sDateTimeObj.CalendarType = spCal;
						}

						if (strFieldDescription != null) 
						{
							sDateTimeObj.Description = strFieldDescription;
						}

						if (strFieldDefaultValue != null) 
						{
							sDateTimeObj.DefaultValue = strFieldDefaultValue;
						}

						if (strFieldDefaultFormula != null) 
						{
							sDateTimeObj.DefaultFormula = strFieldDefaultFormula;
						}

						blnFieldDescription = true;
						blnFieldDefaultValue = true;

						try 
						{
							sDateTimeObj.Update();
						}
						catch (Exception excepT) 
						{
							errExceptionMsg = excepT.ToString();
							return -1;
						}
					}

					if (strFieldType == "User") 
					{
						// A negative result aborts the whole restore with -1; on version 3 both
						// flags are set so the generic Update is skipped, while on other versions
						// the description and default are assigned and the field is saved at the
						// end.
						int iOperationStatus = SetSPUserProperties(ref errExceptionMsg, htCachedMetaData, ref splookup, i);

						// Return with error if Failed
						if(iOperationStatus < 0)
							return -1;
						if(GetSPVersion() == 3) //Updating SPFieldUser causes an error in V3
						{
							// Mark so that we don't Update it again
							blnFieldDescription = true;
							blnFieldDefaultValue = true;
						}
					}

					// Generic path for types without a branch, such as Boolean: with neither flag
					// set, the description and default are assigned and Update runs; a URL column
					// with a DisplayFormat key has only the description flag set, so its default
					// is assigned and Update still runs.
					if (!blnFieldDescription) 
					{
						splookup.Description = strFieldDescription;
					}

					if (!blnFieldDefaultValue) 
					{
						splookup.DefaultValue = strFieldDefaultValue;
					}

					try 
					{
						// Skipped for calculated columns and for branches that set both flags,
						// because those are saved elsewhere.
						if (!blnCalculatedType && (!(blnFieldDescription && blnFieldDefaultValue)))
						{
							splookup.Update();
						}
					}
					catch (Exception excepT)
					{
						errExceptionMsg = excepT.ToString();
						return -1;
					}

					//If Content type exists, delink any additional fields that are defined in the list.
					//It causes inconsistency to set Required status for a field that is linked to a content type.
					if (blnContentTypeSet)
						DelinkFieldFromContentType(ref list, splookup.Title);
				}
				catch(Exception excepInternal)
				{
					// Logs at level 6 and moves on, so one failed field does not stop the rest; no
					// failure code is returned for it.
					ManagedLogging.EvEventLogger.Instance.DebugLvl(6, ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name), string.Format("Failed to add Field: {0}", strFieldShowTitle));
					ManagedLogging.EvEventLogger.Instance.DebugLvl(6, ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name), string.Format("Message: {0} and StackTrace: {1}", excepInternal.Message, excepInternal.StackTrace));
				}
			}

			// Calculated Column Value Workaround
			// Using temporary reference of
			// List of SPFields, update 
			// to store the value for SPCalculatedFields
			// This is because we need to reference
			// previously restored calculated columns
			foreach(SPField spfTemp in lstCalculated)
			{
				// Each deferred calculated column is saved here; a failure only overwrites
				// errExceptionMsg and the method still returns 0.
				SPField splookup = spfTemp;
				try
				{
					splookup.Update();
				}
				catch(Exception excepT) 
				{
					errExceptionMsg = excepT.ToString();
				}
			}

			// Processing Parents workflow relationships here.
			if (SetSPWorkFlows(ref errExceptionMsg, ref list, htCachedMetaData, listType, workflowAssociation) < 0)
				ManagedLogging.EvEventLogger.Instance.DebugLvl(0, ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name), errExceptionMsg);

			// Success is reported even if a deferred calculated save or the workflow step failed.
			return 0;

		}

		// Restores the alert information of the list or document
		protected virtual int addAlert(ref string errExceptionMsg, SPList list, SPFile file, Hashtable htCachedMetaData, int alertType)
		{
			try
			{
				// Loop through the alerts
				int iTotalItems = 0;
				// alertType 1000 selects list alerts, with ListAlert_ keys and alerts added to the
				// list; any other value selects document alerts added to file.Item, where file
				// must be set.
				if (alertType == 1000)
				{
					// A missing count key gives Convert.ToInt32(null) = 0, so no alerts are
					// restored and 0 is returned.
					iTotalItems = Convert.ToInt32((string)htCachedMetaData["TotalListAlerts"]);
				}
				else
				{
					iTotalItems = Convert.ToInt32((string)htCachedMetaData["TotalDocAlerts"]);
				}
				for (int i=0; i<iTotalItems; i++)
				{
					string key = "";
					if (alertType == 1000)
					{
						key = String.Format("ListAlert_{0}_Type", i);
					}
					else
					{
						key = String.Format("DocAlert_{0}_Type", i);
					}
					string val = (string)htCachedMetaData[key];
					// The Type value is checked only for presence; a missing Type, Title,
					// Frequency, EventType or LoginName ends with -1, while alerts from earlier
					// indexes stay added.
					if (val == null)
					{
						return -1;
					}
					if (alertType == 1000)
					{
						key = String.Format("ListAlert_{0}_Title", i);
					}
					else
					{
						key = String.Format("DocAlert_{0}_Title", i);
					}
					string strAlertTitle = (string)htCachedMetaData[key];
					if (strAlertTitle != null)
					{
						strAlertTitle = SPEncode.HtmlDecode(strAlertTitle);
					}
					else
					{
						return -1;
					}
					if (alertType == 1000)
					{
						key = String.Format("ListAlert_{0}_Frequency", i);
					}
					else
					{
						key = String.Format("DocAlert_{0}_Frequency", i);
					}
					SPAlertFrequency freq;
					val = (string)htCachedMetaData[key];
					if (val != null)
					{
						// An unknown frequency or event type name makes Enum.Parse throw, and the
						// outer catch returns -1.
						freq = (SPAlertFrequency)Enum.Parse(typeof(SPAlertFrequency), val);
					}
					else
					{
						return -1;
					}
					if (alertType == 1000)
					{
						key = String.Format("ListAlert_{0}_EventType", i);
					}
					else
					{
						key = String.Format("DocAlert_{0}_EventType", i);
					}
					SPEventType eType;
					val = (string)htCachedMetaData[key];
					if (val != null)
					{
						eType = (SPEventType)Enum.Parse(typeof(SPEventType), val);
					}
					else
					{
						return -1;
					}
					if (alertType == 1000)
					{
						key = String.Format("ListAlert_{0}_LoginName", i);
					}
					else
					{
						key = String.Format("DocAlert_{0}_LoginName", i);
					}
					string strLoginName = (string)htCachedMetaData[key];
					if (strLoginName != null)
					{
						strLoginName = SPEncode.HtmlDecode(strLoginName);
					}
					else
					{
						return -1;
					}
					// Now we add the alert.

					SPUserCollection suCol;
					if (alertType == 1000)
					{
						suCol = list.ParentWeb.Users;
					}
					else
					{
						suCol = file.ParentFolder.ParentWeb.Users;
					}
					// Login names match case-insensitively and only the first matching user gets
					// the alert; if no site user matches, the alert is skipped without any error.
					foreach(SPUser suObj in suCol)
					{
						if (suObj.LoginName.ToLower() == strLoginName.ToLower())
						{
							if (alertType == 1000)
							{
								suObj.Alerts.Add(list, eType, freq);
							}
							else
							{
								suObj.Alerts.Add(file.Item, eType, freq);
							}
							break;
						}
					}
				}
			}
			catch (Exception)
			{
				// Any exception returns -1 without setting errExceptionMsg.
				return -1;
			}
			return 0;
		}

		// Change properties at the List level
		// specific to the flavour of SharePoint
		protected virtual void UpdateListAdvancedProperties(ref string errExceptionMsg, ref SPList list, Hashtable htCachedMetaData)
		{
			// Do not add any code here
			// This method will be Overridden by the SP2 or SP3 SPRestore class
		}

	}
}
