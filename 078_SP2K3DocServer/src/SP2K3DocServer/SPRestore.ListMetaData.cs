/*
 * Restores a SharePoint list's columns and users' alerts from a flat Hashtable of strings, keyed
 * by patterns such as Field_{n}_Title and ListAlert_{n}_Type. AddListMetaData reads TotalFields
 * and may restore content types first. It then walks each field index, creates fields not yet on
 * the list, or revisits user fields when default-user-field editing is enabled. For each field it
 * applies type-specific settings and commits them, holds back calculated fields until every other
 * field has been handled, and finally restores workflows. Each created field's internal name is
 * recorded in the shared m_htFieldInternalNames table, under a key made of the stored internal
 * name and the list ID. addAlert re-creates list or document alerts for matching site users, and
 * UpdateListAdvancedProperties has an empty body that derived classes can override.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Web;
using System.Web.Services;
using ManagedLogging;
using CVGlobalVariables;
using SPDocInterface;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.Workflow;
using Microsoft.SharePoint.Administration;

namespace SP2K3DocServer
{
    public partial class SPRestore : ISPRestore
    {
        /// <summary>
        /// Returns -1 when TotalFields is missing or when committing a field's type-specific
        /// settings throws (errExceptionMsg then holds the exception text). Otherwise it returns 0,
        /// even if individual fields were skipped or failed and were only logged. Fields are read
        /// from htCachedMetaData by index j, from 0 to TotalFields - 1, so a missing index simply
        /// skips that field. listType and workflowAssociation are only passed on to SetSPWorkFlows
        /// at the end.
        /// </summary>
        private int AddListMetaData(ref string errExceptionMsg, SPList list, Hashtable htCachedMetaData, int listType, string workflowAssociation)
        {
            // Reassigned for every field from IsNewField; the initial true is not read before
            // that.
            bool bNewField = true;
            // Collects calculated fields whose Update is held back until the main loop has
            // finished.
            List<SPField> metaDataFields = new List<SPField>();
            int totalFields = 0;
            // Every value in the cache is a string stored as object and cast back; a null result
            // means the key is absent, which is treated here as corrupt metadata.
            string strUpdatedRow = (string)htCachedMetaData["TotalFields"];
            if (strUpdatedRow != null)
            {
                // The count is stored as text; for example "3" makes the loop visit indexes 0, 1
                // and 2. Non-numeric text makes Convert.ToInt32 throw, and that exception is not
                // caught inside this method.
                totalFields = Convert.ToInt32(strUpdatedRow);
            }
            else
            {
                //return error as the metadata is corrupt
                return -1;
            }

            // When true, existing user fields are revisited so their settings are applied again.
            // Any exception from the check leaves it false, so only new fields are touched.
            bool bFieldEditing = false;
            try
            {
                bFieldEditing = IsEnableUpdateOfDefaultUserFields();
            }
            catch { }

            // Once set, a later ContentType entry in the field list is not restored again, and
            // each processed field is delinked from the content type at the end of its handling.
            bool bMetaDataTypeRestored = false;
            try
            {
                // Only the exact lowercase string "true" counts. The stored ContentTypeFieldId is
                // passed to AddContentTypes in the same position as the loop index j in the later
                // call, so content types can be restored before any field is walked.
                strUpdatedRow = (string)htCachedMetaData["IsContentTypeSet"];
                if (strUpdatedRow != null && strUpdatedRow == "true")
                {
                    strUpdatedRow = (string)htCachedMetaData["ContentTypeFieldId"];
                    if (strUpdatedRow != null)
                    {
                        // The stored id must parse as an integer; non-numeric text throws, the
                        // surrounding empty catch leaves the flag false, and the ContentType entry
                        // in the loop then gets its chance instead.
                        int contentTypeId = Convert.ToInt32(strUpdatedRow);
                        int nRet = AddContentTypes(ref errExceptionMsg, list, htCachedMetaData, contentTypeId);
                        // A non-zero result only logs errExceptionMsg at trace level; the flag
                        // stays false, so the ContentType entry met later in the loop makes a
                        // second attempt.
                        if (nRet == 0)
                            bMetaDataTypeRestored = true;
                        else
                            ManagedLogging.EvEventLogger.Instance.DebugLvl((int)ManagedLogging.EvEventLogger.EvDebugLevel.ELTrace, ManagedLogging.EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name), errExceptionMsg);
                    }
                }
            }
            catch { }
            // These hold the current field's values and are declared outside the loop, so the
            // outer catch can still log strTitle for the field that failed.
            string strTitle = "";
            string strIntName = "";
            string strTypeAsString = "";
            string strRequired = "";
            string strDescription = "";
            string strDefaultValue = "";
            string strDefaultFormula = "";

            bool bRequired = false;
            // Ensures the rating feature is enabled at most once, on the first rating-related
            // field met.
            bool bRestoreRatingFeature = false;
            // Each iteration has its own try, so an exception while restoring one field is logged
            // and the loop moves on to the next index.
            for (int j = 0; j < totalFields; j++)
            {
                try
                {
                    bool bIsUserField = false;
                    // The key is built first and then replaced by its value; for example j = 2
                    // looks up "Field_2_Title". A missing title or internal name skips the entry.
                    strTitle = string.Format("Field_{0}_Title", new object[] { j });
                    strTitle = (string)htCachedMetaData[strTitle];
                    if (strTitle == null)
                        continue;
                    // Titles and internal names are stored HTML-encoded and are decoded before
                    // being compared with, or written to, the list.
                    strTitle = SPEncode.HtmlDecode(strTitle);
                    strIntName = string.Format("Field_{0}_InternalName", new object[] { j });
                    strIntName = (string)htCachedMetaData[strIntName];
                    // Without an internal name the field cannot be matched or created, so the
                    // entry is skipped.
                    if (strIntName == null)
                        continue;
                    strIntName = SPEncode.HtmlDecode(strIntName);

                    // Restore Managed Metadata type fields if any
                    if (strIntName == "ContentType" && !bMetaDataTypeRestored)
                    {
                        // Here the loop index j itself tells AddContentTypes which entry to read.
                        // The ContentType column is never created as an ordinary field: the loop
                        // continues whether or not the restore succeeded.
                        int nRet = AddContentTypes(ref errExceptionMsg, list, htCachedMetaData, j);
                        if (nRet == 0)
                            bMetaDataTypeRestored = true;
                        else
                            ManagedLogging.EvEventLogger.Instance.DebugLvl((int)ManagedLogging.EvEventLogger.EvDebugLevel.ELTrace, ManagedLogging.EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name), errExceptionMsg);
                        continue;
                    }

                    // Restore field related to enable Rating feature in new library.
                    if (strIntName.ToLower() == "averagerating" || strIntName.ToLower() == "ratingcount" ||
                        strIntName.ToLower() == "rating_x0020__x0028_0_x002d_5_x0029_" || strIntName.ToLower() == "number_x0020_of_x0020_ratings")
                    {
                        // For the first rating-related internal name, AddRatingFeature runs
                        // instead of field creation and the loop continues. For example, with
                        // AverageRating at index 4 and RatingCount at index 5, index 4 enables the
                        // feature and index 5 falls through to normal field handling because the
                        // flag is already set. A negative result is logged as fatal, but the flag
                        // is still set, so no retry happens.
                        if (!bRestoreRatingFeature)
                        {
                            if (AddRatingFeature(ref errExceptionMsg, list, htCachedMetaData, j) < 0)
                            {
                                ManagedLogging.EvEventLogger.Instance.DebugLvl((int)ManagedLogging.EvEventLogger.EvDebugLevel.ELFatal, ManagedLogging.EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name), "Failed to Enable Rating Feature");
                                ManagedLogging.EvEventLogger.Instance.DebugLvl((int)ManagedLogging.EvEventLogger.EvDebugLevel.ELFatal, ManagedLogging.EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name), errExceptionMsg);
                            }
                            bRestoreRatingFeature = true;
                            continue;
                        }
                    }
                    // In case of Backup of Resource files skip the fields with Script type values.
                    if ((string)htCachedMetaData["DirectAccessBackup"] == "True")
                    {
                        // Applies only when DirectAccessBackup is exactly "True"; titles starting
                        // with "$Resources:" are then skipped entirely.
                        if (strTitle.StartsWith("$Resources:") == true)
                            continue;
                    }

                    // IsNewField decides whether the column must be created. An entry without
                    // TypeAsString is skipped even after this check.
                    bNewField = IsNewField(list, strTitle, strIntName);
                    strTypeAsString = string.Format("Field_{0}_TypeAsString", new object[] { j });
                    strTypeAsString = (string)htCachedMetaData[strTypeAsString];
                    if (strTypeAsString == null)
                        continue;
                    // Compared case-insensitively with the name of SPFieldType.User, so both
                    // "User" and "user" mark a user field.
                    if (strTypeAsString.ToLower() == SPFieldType.User.ToString().ToLower())
                        bIsUserField =  true;

                    SPField metaField = null;
                    // Existing fields are left untouched unless they are user fields and
                    // default-user-field editing is enabled. In that case creation is skipped and
                    // only the settings below are applied again.
                    if ((bNewField == true) || (bIsUserField == true && bFieldEditing == true))
                    {
                        if (bNewField == true)
                        {
                            strRequired = string.Format("Field_{0}_Required", new object[] { j });
                            strRequired = (string)htCachedMetaData[strRequired];
                            // A missing Required value skips the field. Any stored value other
                            // than exactly "False" makes the field required.
                            if (strRequired == null)
                                continue;
                            if (strRequired == "False")
                                bRequired = false;
                            else
                                bRequired = true;
                            // Enum.Parse is case-sensitive by default and throws for a name not in
                            // SPFieldType. That exception is outside the creation try, so the
                            // outer catch logs it and the field is skipped.
                            SPFieldType spType = (SPFieldType)Enum.Parse(typeof(SPFieldType), strTypeAsString);

                            // Any exception while creating or registering the field jumps to the
                            // catch below, which skips the field without logging.
                            try
                            {
                                // Create the field. Add calls are different for lookup and calculated fields
                                if (strTypeAsString == "Lookup")
                                {
                                    // A lookup needs the GUID of its target list. Without one the
                                    // field is skipped, and text that is not a valid GUID makes
                                    // the Guid constructor throw, which the inner catch also turns
                                    // into a skip.
                                    string strList = string.Format("Field_{0}_LookupList", new object[] { j });
                                    strList = (string)htCachedMetaData[strList];
                                    if (strList == null)
                                        continue;
                                    // The lookup is added under the stored internal name and
                                    // fetched by that name; only then is its display title
                                    // changed. The title change is committed by the Update that
                                    // follows the try.
                                    list.Fields.AddLookup(strIntName, new Guid(strList), bRequired);
                                    metaField = list.Fields[strIntName];
                                    metaField.Title = strTitle;
                                }
                                else if (strTypeAsString == "Calculated")
                                {
                                    // Calculated fields are created by title. Their formula and
                                    // output settings are applied further down and committed only
                                    // after the main loop.
                                    list.Fields.Add(strTitle, spType, bRequired);
                                    metaField = list.Fields[strTitle];
                                }
                                else
                                {
                                    // Fields whose type parses to Invalid are not created here.
                                    // VerifyIfFieldExists gets both names, the field is fetched by
                                    // title and its internal name recorded, and the loop
                                    // continues, so none of the type-specific settings below reach
                                    // it.
                                    if (spType == SPFieldType.Invalid)
                                    {
                                        VerifyIfFieldExists(ref list, strIntName, strTitle);
                                        // If this fetch or the Add below throws, the inner catch
                                        // skips the field.
                                        metaField = list.Fields[strTitle];
                                        string strStoreKey;
                                        strStoreKey = strIntName;
                                        strStoreKey += ":";
                                        strStoreKey += list.ID.ToString();
                                        // The key is the stored internal name, a colon and the
                                        // list GUID. The value is the internal name of the field
                                        // as it now exists on the list.
                                        m_htFieldInternalNames.Add(strStoreKey, metaField.InternalName);
                                        
                                        continue;
                                    }
                                    else
                                    {
                                        // All remaining types are added through AddFieldAsXml with
                                        // both names and then looked up by title.
                                        AddFieldAsXml(list, strIntName, strTitle, spType, bRequired);
                                        metaField = list.Fields[strTitle];
                                    }
                                }
                                string strFieldKey;
                                strFieldKey = strIntName;
                                strFieldKey += ":";
                                strFieldKey += list.ID.ToString();
                                // Hashtable.Add throws when the same key is already present, for
                                // example when one internal name appears twice for the same list.
                                // The inner catch then skips the field, so its Update and settings
                                // never run.
                                m_htFieldInternalNames.Add(strFieldKey, metaField.InternalName);
                            }
                            catch (Exception e)
                            {
                                // The exception is discarded; the Update after this block is
                                // reached only when creation and registration succeeded.
                                continue;
                            }

                            // commit the changes                        
                            metaField.Update();
                        }
                        // get the field object                        
                        metaField = list.Fields[strTitle];

                        // initialize the settings of the field depending on the type
                        bool bIsDescSet = false;
                        // The field was just fetched again by title, for new fields and revisited
                        // user fields alike. These flags record what a type branch has already
                        // handled. When the description or default-value flag stays false, the
                        // common code after the branches assigns it. bIsFieldUpdated marks a field
                        // whose Update is deferred.
                        bool bIsDefaultValueSet = false;
                        bool bIsFieldUpdated = false;

                        // Description, default value and default formula are read for every field,
                        // whether or not the type branch uses them. The type branches apply each
                        // one only when it is non-null, while the fallback after the branches
                        // assigns the description and default value as read.
                        strDescription = string.Format("Field_{0}_Description", new object[] { j });
                        strDescription = (string)htCachedMetaData[strDescription];
                        strDescription = SPEncode.HtmlDecode(strDescription);
                        strDefaultValue = string.Format("Field_{0}_DefaultValue", new object[] { j });
                        strDefaultValue = (string)htCachedMetaData[strDefaultValue];
                        strDefaultValue = SPEncode.HtmlDecode(strDefaultValue);
                        strDefaultFormula = string.Format("Field_{0}_DefaultFormula", new object[] { j });
                        strDefaultFormula = (string)htCachedMetaData[strDefaultFormula];
                        strDefaultFormula = SPEncode.HtmlDecode(strDefaultFormula);
                        // Choice and MultiChoice fields are both handled through
                        // SPFieldMultiChoice; EditFormat is set only when the object is an
                        // SPFieldChoice.
                        if (strTypeAsString == "Choice" || strTypeAsString == "MultiChoice")
                        {
                            // If a Choice or MultiChoice entry's field object is some other class,
                            // this cast fails and the outer catch logs the field and skips it.
                            SPFieldMultiChoice metaChoiceField = (SPFieldMultiChoice)metaField;
                            // get the number of the choices for this field
                            string strTotalChoices = string.Format("Field_{0}_TotalChoices", new object[] { j });
                            // Convert.ToInt32 of a null string returns 0, so a missing
                            // TotalChoices adds no choices, and missing Field_j_Choice_i entries
                            // are skipped. For example, TotalChoices "3" reads Field_j_Choice_0
                            // through Field_j_Choice_2.
                            int totalChoices = Convert.ToInt32((string)htCachedMetaData[strTotalChoices]);
                            string strChoiceID = "";
                            string strChoice = "";
                            // get all the choices of the field and add it to the list
                            for (int i = 0; i < totalChoices; i++)
                            {
                                strChoiceID = string.Format("Field_{0}_Choice_{1}", new object[] { j, i });
                                strChoice = (string)htCachedMetaData[strChoiceID];
                                if (strChoice != null)
                                {
                                    strChoice = SPEncode.HtmlDecode(strChoice);
                                    metaChoiceField.Choices.Add(strChoice);
                                }
                            }
                            // set the fillin choice property of the field
                            string strFillIn = string.Format("Field_{0}_FillInChoice", new object[] { j });
                            string strFillInValue = (string)htCachedMetaData[strFillIn];
                            // FillInChoice becomes true only for the exact string "True". When the
                            // key is missing, the property keeps its current value.
                            if (strFillInValue != null)
                            {
                                if (strFillInValue == "True")
                                    metaChoiceField.FillInChoice = true;
                                else
                                    metaChoiceField.FillInChoice = false;
                            }
                            // set the Edit format of the field
                            string strEditFormat = string.Format("Field_{0}_EditFormat", new object[] { j });
                            string strEditFormatValue = (string)htCachedMetaData[strEditFormat];
                            if (strEditFormatValue != null)
                            {
                                // An EditFormat name not in SPChoiceFormatType makes Enum.Parse
                                // throw, and the outer catch logs it before moving to the next
                                // field.
                                SPChoiceFormatType spType = (SPChoiceFormatType)Enum.Parse(typeof(SPChoiceFormatType), strEditFormatValue);
                                if (metaChoiceField is SPFieldChoice)
                                {
                                    ((SPFieldChoice)metaChoiceField).EditFormat = spType;
                                }
                            }
                            // set the attributes now
                            if (strDescription != null)
                            {
                                metaChoiceField.Description = strDescription;
                            }
                            if (strDefaultValue != null)
                            {
                                metaChoiceField.DefaultValue = strDefaultValue;
                            }
                            if (strDefaultFormula != null)
                            {
                                metaChoiceField.DefaultFormula = strDefaultFormula;                                
                            }
                            // Both flags are set even when the description or default value was
                            // null, so the fallback after the branches does not assign them for
                            // choice fields.
                            bIsDescSet = true;
                            bIsDefaultValueSet = true;

                            // commit the changes                            
                            try
                            {
                                // A failed commit returns -1 from the whole method at once,
                                // skipping the remaining fields, the deferred calculated-field
                                // updates and the workflow restore. The same holds for every
                                // commit below that stores the exception and returns -1.
                                metaChoiceField.Update();
                            }
                            catch (Exception e)
                            {
                                errExceptionMsg = e.ToString();
                                return -1;
                            }
                        }

                        if (strTypeAsString == "URL")
                        {
                            // Only the display values "Image" and "Hyperlink" are recognised. Any
                            // other stored value leaves the format unchanged, but the description
                            // is still set and committed.
                            SPFieldUrl metaUrlField = (SPFieldUrl)metaField;
                            // set the display format
                            string strDisplayFormat = string.Format("Field_{0}_DisplayFormat", new object[] { j });
                            string strDisplayFormatValue = (string)htCachedMetaData[strDisplayFormat];
                            // When DisplayFormat is absent, nothing in this branch runs.
                            // bIsDescSet then stays false, and the fallback below sets the
                            // description and default value and commits instead.
                            if (strDisplayFormatValue != null)
                            {
                                if (strDisplayFormatValue == "Image")
                                {
                                    metaUrlField.DisplayFormat = SPUrlFieldFormatType.Image;
                                }
                                else if (strDisplayFormatValue == "Hyperlink")
                                {
                                    metaUrlField.DisplayFormat = SPUrlFieldFormatType.Hyperlink;
                                }

                                // set the description
                                if (strDescription != null)
                                {
                                    metaUrlField.Description = strDescription;
                                }
                                bIsDescSet = true;

                                // commit the changes                            
                                try
                                {
                                    metaUrlField.Update();
                                }
                                catch (Exception e)
                                {
                                    errExceptionMsg = e.ToString();
                                    return -1;
                                }
                            }
                        }
                        if (strTypeAsString == "Lookup")
                        {
                            // UpdateLookupField receives the field and the index before
                            // LookupField is assigned. It runs whether or not a LookupField value
                            // was stored.
                            SPFieldLookup metaLookupField = (SPFieldLookup)metaField;
                            // set the lookupfield property
                            string strField = string.Format("Field_{0}_LookupField", new object[] { j });
                            string strFieldValue = (string)htCachedMetaData[strField];
                            UpdateLookupField(metaLookupField, htCachedMetaData, j);
                          
                            // The display column, description and commit happen only when
                            // LookupField is present. Otherwise the fallback below handles the
                            // description and default value.
                            if (strFieldValue != null)
                            {
                                metaLookupField.LookupField = strFieldValue;
                                // set the description
                                if (strDescription != null)
                                {
                                    metaLookupField.Description = strDescription;
                                }
                                bIsDescSet = true;

                                // commit the changes                            
                                try
                                {
                                    metaLookupField.Update();
                                }
                                catch (Exception e)
                                {
                                    errExceptionMsg = e.ToString();
                                    return -1;
                                }
                            }
                        }
                        if (strTypeAsString == "Calculated")
                        {
                            // Formula, currency, date format, number format, output type and
                            // percentage are set on the object here, but they are committed only
                            // by the deferred Update after the main loop.
                            SPFieldCalculated metaCalcField = (SPFieldCalculated)metaField;
                            // set the formula property
                            string strFormula = string.Format("Field_{0}_Formula", new object[] { j });
                            string strFormulaValue = (string)htCachedMetaData[strFormula];
                            if (strFormulaValue != null)
                            {
                                // The formula is stored HTML-encoded, like titles, and is decoded
                                // before being set.
                                metaCalcField.Formula = SPEncode.HtmlDecode(strFormulaValue);
                            }
                            // set the currency property
                            string strCurrency = string.Format("Field_{0}_Currency", new object[] { j });
                            string strCurrencyValue = (string)htCachedMetaData[strCurrency];
                            if (strCurrencyValue != null)
                            {
                                // Each format name must exactly match a member of its enum. An
                                // unknown name throws, and the outer catch logs it and skips the
                                // rest of this field's settings, including the deferral.
                                SPCurrencyFieldFormats spCurrency = (SPCurrencyFieldFormats)Enum.Parse(typeof(SPCurrencyFieldFormats), strCurrencyValue);
                                metaCalcField.Currency = spCurrency;
                            }
                            // set the dateformat property
                            string strDateFormat = string.Format("Field_{0}_DateFormat", new object[] { j });
                            string strDateFormatValue = (string)htCachedMetaData[strDateFormat];
                            if (strDateFormatValue != null)
                            {
                                SPDateTimeFieldFormatType spFormat = (SPDateTimeFieldFormatType)Enum.Parse(typeof(SPDateTimeFieldFormatType), strDateFormatValue);
                                metaCalcField.DateFormat = spFormat;
                            }
                            // set the display format property
                            string strDisplayFormat = string.Format("Field_{0}_DisplayFormat", new object[] { j });
                            string strDisplayFormatValue = (string)htCachedMetaData[strDisplayFormat];
                            if (strDisplayFormatValue != null)
                            {
                                SPNumberFormatTypes spFormat = (SPNumberFormatTypes)Enum.Parse(typeof(SPNumberFormatTypes), strDisplayFormatValue);
                                metaCalcField.DisplayFormat = spFormat;
                            }
                            // set the output type property
                            string strOutput = string.Format("Field_{0}_OutputType", new object[] { j });
                            string strOutputValue = (string)htCachedMetaData[strOutput];
                            if (strOutputValue != null)
                            {
                                SPFieldType spType = (SPFieldType)Enum.Parse(typeof(SPFieldType), strOutputValue);
                                metaCalcField.OutputType = spType;
                            }
                            // set the ShowAsPercentage property
                            string strShowAsPercent = string.Format("Field_{0}_ShowAsPercentage", new object[] { j });
                            string strShowAsPercentValue = (string)htCachedMetaData[strShowAsPercent];
                            // ShowAsPercentage is written only when it differs from the current
                            // value. Exactly "False" means off and any other value means on. An
                            // ArgumentOutOfRangeException from the property is swallowed so the
                            // remaining steps still run.
                            if (strShowAsPercentValue != null)
                            {
                                try
                                {
                                    if (strShowAsPercentValue == "False")
                                    {
                                        if (metaCalcField.ShowAsPercentage == true)
                                            metaCalcField.ShowAsPercentage = false;
                                    }
                                    else
                                    {
                                        if (metaCalcField.ShowAsPercentage != true)
                                            metaCalcField.ShowAsPercentage = true;
                                    }
                                }
                                catch (System.ArgumentOutOfRangeException e)
                                {
                                    e.ToString();
                                }
                            }
                            try
                            {
                                // Because bIsFieldUpdated is true, the fallback below may still
                                // assign a description and default value to this object, but it
                                // does not call Update. Those values are committed together with
                                // the formula by the update loop after all fields are processed.
                                bIsFieldUpdated = true;
                                //Calculated fields will be updated after restoring all other fields. So we need to save the calc field.
                                metaDataFields.Add(metaCalcField);
                            }
                            catch (Exception e)
                            {
                                errExceptionMsg = e.ToString();
                                return -1;
                            }
                        }
                        if (strTypeAsString == "Currency")
                        {
                            // Currency fields take their default from CurrencyDefaultValue rather
                            // than the common DefaultValue key. The description and default
                            // formula still come from the common keys.
                            SPFieldCurrency metaCurField = (SPFieldCurrency)metaField;
                            // set the currency property
                            string strCurrency = string.Format("Field_{0}_Currency", new object[] { j });
                            string strCurrencyValue = (string)htCachedMetaData[strCurrency];
                            if (strCurrencyValue != null)
                            {
                                SPCurrencyFieldFormats spCurrency = (SPCurrencyFieldFormats)Enum.Parse(typeof(SPCurrencyFieldFormats), strCurrencyValue);
                                metaCurField.Currency = spCurrency;
                            }
                            // set the display format property
                            string strDisplayFormat = string.Format("Field_{0}_DisplayFormat", new object[] { j });
                            string strDisplayFormatValue = (string)htCachedMetaData[strDisplayFormat];
                            if (strDisplayFormatValue != null)
                            {
                                SPNumberFormatTypes spFormat = (SPNumberFormatTypes)Enum.Parse(typeof(SPNumberFormatTypes), strDisplayFormatValue);
                                // set the display format
                                metaCurField.DisplayFormat = spFormat;
                            }
                            // set the maximum value property
                            string strMaxValue = string.Format("Field_{0}_MaximumValue", new object[] { j });
                            string strMaxValueValue = (string)htCachedMetaData[strMaxValue];
                            if (strMaxValueValue != null)
                            {
                                double dMaxValueValue;
                                try
                                {
                                    // A stored number too large for a double raises
                                    // OverflowException and is clamped to Double.MaxValue. Text
                                    // that is not a number raises FormatException, which is not
                                    // caught here and ends this field's handling in the outer
                                    // catch.
                                    dMaxValueValue = Convert.ToDouble(strMaxValueValue);
                                }
                                catch (OverflowException e)
                                {
                                    e.ToString();
                                    dMaxValueValue = Double.MaxValue;
                                }
                                // set the maxvalue
                                metaCurField.MaximumValue = dMaxValueValue;
                            }
                            // set the minimum value property
                            string strMinValue = string.Format("Field_{0}_MinimumValue", new object[] { j });
                            string strMinValueValue = (string)htCachedMetaData[strMinValue];
                            if (strMinValueValue != null)
                            {
                                double dMinValueValue;
                                try
                                {
                                    // An overflowing minimum is clamped the same way, to
                                    // Double.MinValue, the most negative double.
                                    dMinValueValue = Convert.ToDouble(strMinValueValue);
                                }
                                catch (OverflowException e)
                                {
                                    e.ToString();
                                    dMinValueValue = Double.MinValue;
                                }
                                // set the minvalue
                                metaCurField.MinimumValue = dMinValueValue;
                            }
                            // set the descripion
                            if (strDescription != null)
                            {
                                metaCurField.Description = strDescription;
                            }
                            // set the default value property
                            string strCurFieldDefaultValue = string.Format("Field_{0}_CurrencyDefaultValue", new object[] { j });
                            string strCurFieldDefaultValueValue = (string)htCachedMetaData[strCurFieldDefaultValue];
                            if (strCurFieldDefaultValueValue != null)
                            {
                                metaCurField.DefaultValue = strCurFieldDefaultValueValue;
                            }
                            if (strDefaultFormula != null)
                            {
                                metaCurField.DefaultFormula = strDefaultFormula;
                            }
                            bIsDescSet = true;
                            bIsDefaultValueSet = true;

                            // commit the changes                            
                            try
                            {
                                metaCurField.Update();
                            }
                            catch (Exception e)
                            {
                                errExceptionMsg = e.ToString();
                                return -1;
                            }
                        }
                        if (strTypeAsString == "GridChoice")
                        {
                            // GridChoice is handled as a rating-scale field. The start and end
                            // numbers must parse as integers, and the text range and N/A settings
                            // are written as stored, without HTML decoding.
                            SPFieldRatingScale metaRatingScaleField = (SPFieldRatingScale)metaField;
                            string strRatingScaleProp = string.Format("Field_{0}_GridEndNumber", new object[] { j });
                            string strRatingScalePropValue = (string)htCachedMetaData[strRatingScaleProp];
                            if (strRatingScalePropValue != null)
                            {
                                int nGridEndNumberValue = Convert.ToInt32(strRatingScalePropValue);
                                metaRatingScaleField.GridEndNumber = nGridEndNumberValue;
                            }

                            strRatingScaleProp = string.Format("Field_{0}_GridStartNumber", new object[] { j });
                            strRatingScalePropValue = (string)htCachedMetaData[strRatingScaleProp];
                            if (strRatingScalePropValue != null)
                            {
                                int nGridStartNumberValue = Convert.ToInt32(strRatingScalePropValue);
                                metaRatingScaleField.GridStartNumber = nGridStartNumberValue;
                            }

                            strRatingScaleProp = string.Format("Field_{0}_GridNAOptionText", new object[] { j });
                            strRatingScalePropValue = (string)htCachedMetaData[strRatingScaleProp];
                            if (strRatingScalePropValue != null)
                            {
                                metaRatingScaleField.GridNAOptionText = strRatingScalePropValue;
                            }

                            strRatingScaleProp = string.Format("Field_{0}_GridTextRangeLow", new object[] { j });
                            strRatingScalePropValue = (string)htCachedMetaData[strRatingScaleProp];
                            if (strRatingScalePropValue != null)
                            {
                                metaRatingScaleField.GridTextRangeLow = strRatingScalePropValue;
                            }

                            strRatingScaleProp = string.Format("Field_{0}_GridTextRangeAverage", new object[] { j });
                            strRatingScalePropValue = (string)htCachedMetaData[strRatingScaleProp];
                            if (strRatingScalePropValue != null)
                            {
                                metaRatingScaleField.GridTextRangeAverage = strRatingScalePropValue;
                            }

                            strRatingScaleProp = string.Format("Field_{0}_GridTextRangeHigh", new object[] { j });
                            strRatingScalePropValue = (string)htCachedMetaData[strRatingScaleProp];
                            if (strRatingScalePropValue != null)
                            {
                                metaRatingScaleField.GridTextRangeHigh = strRatingScalePropValue;
                            }

                            string strTotalChoices = string.Format("Field_{0}_TotalGridChoices", new object[] { j });
                            // As with choice fields, a missing TotalGridChoices gives 0 and
                            // missing entries are skipped; each grid choice is HTML-decoded before
                            // being added.
                            int totalChoices = Convert.ToInt32((string)htCachedMetaData[strTotalChoices]);
                            string strChoiceID = "";
                            string strChoice = "";
                            for (int i = 0; i < totalChoices; i++)
                            {
                                strChoiceID = string.Format("Field_{0}_GridChoice_{1}", new object[] { j, i });
                                strChoice = (string)htCachedMetaData[strChoiceID];
                                if (strChoice != null)
                                {
                                    metaRatingScaleField.Choices.Add(SPEncode.HtmlDecode(strChoice));
                                }
                            }

                            // commit the changes                            
                            try
                            {
                                // The description and default-value flags stay false here, so
                                // after this commit the fallback assigns both and commits a second
                                // time.
                                metaRatingScaleField.Update();
                            }
                            catch (Exception e)
                            {
                                errExceptionMsg = e.ToString();
                                return -1;
                            }
                        }
                        if (strTypeAsString == "Number")
                        {
                            // Number fields repeat the currency handling for display format and
                            // range, including the overflow clamping, but set ShowAsPercentage
                            // without first comparing it with the current value.
                            SPFieldNumber metaNumField = (SPFieldNumber)metaField;
                            // set the display format property
                            string strDisplayFormat = string.Format("Field_{0}_DisplayFormat", new object[] { j });
                            string strDisplayFormatValue = (string)htCachedMetaData[strDisplayFormat];
                            if (strDisplayFormatValue != null)
                            {
                                SPNumberFormatTypes spFormat = (SPNumberFormatTypes)Enum.Parse(typeof(SPNumberFormatTypes), strDisplayFormatValue);
                                metaNumField.DisplayFormat = spFormat;
                            }
                            // set the maximum value property
                            string strMaxValue = string.Format("Field_{0}_MaximumValue", new object[] { j });
                            string strMaxValueValue = (string)htCachedMetaData[strMaxValue];
                            if (strMaxValueValue != null)
                            {
                                double dMaxValueValue;
                                try
                                {
                                    dMaxValueValue = Convert.ToDouble(strMaxValueValue);
                                }
                                catch (OverflowException e)
                                {
                                    e.ToString();
                                    dMaxValueValue = Double.MaxValue;
                                }

                                // set the maxvalue
                                metaNumField.MaximumValue = dMaxValueValue;
                            }
                            // set the minimum value property
                            string strMinValue = string.Format("Field_{0}_MinimumValue", new object[] { j });
                            string strMinValueValue = (string)htCachedMetaData[strMinValue];
                            if (strMinValueValue != null)
                            {
                                double dMinValueValue;
                                try
                                {
                                    dMinValueValue = Convert.ToDouble(strMinValueValue);
                                }
                                catch (OverflowException e)
                                {
                                    e.ToString();
                                    dMinValueValue = Double.MinValue;
                                }
                                // set the minvalue
                                metaNumField.MinimumValue = dMinValueValue;
                            }
                            // set the ShowAsPercentage property
                            string strShowAsPercent = string.Format("Field_{0}_ShowAsPercentage", new object[] { j });
                            string strShowAsPercentValue = (string)htCachedMetaData[strShowAsPercent];
                            if (strShowAsPercentValue != null)
                            {
                                try
                                {
                                    // Exactly "False" clears the flag and any other stored value
                                    // sets it; an ArgumentOutOfRangeException from the setter is
                                    // ignored.
                                    if (strShowAsPercentValue == "False")
                                    {
                                        metaNumField.ShowAsPercentage = false;
                                    }
                                    else
                                    {
                                        metaNumField.ShowAsPercentage = true;
                                    }
                                }
                                catch (ArgumentOutOfRangeException e)
                                {
                                    e.ToString();
                                }
                            }
                            // set the descripion
                            if (strDescription != null)
                            {
                                metaNumField.Description = strDescription;
                            }
                            // set the default value property
                            if (strDefaultValue != null)
                            {
                                metaNumField.DefaultValue = strDefaultValue;
                            }
                            // set the default formula property
                            if (strDefaultFormula != null)
                            {
                                metaNumField.DefaultFormula = strDefaultFormula;
                            }
                            bIsDescSet = true;
                            bIsDefaultValueSet = true;

                            // commit the changes                            
                            try
                            {
                                metaNumField.Update();
                            }
                            catch (Exception e)
                            {
                                errExceptionMsg = e.ToString();
                                return -1;
                            }
                        }
                        if (strTypeAsString == "Text" || strTypeAsString == "Note")
                        {
                            // Text and Note are told apart by the runtime class of the field
                            // object, so each block below runs only for a matching object.
                            if (metaField is SPFieldText)
                            {
                                SPFieldText metaTextField = (SPFieldText)metaField;
                                string strMaxLength = string.Format("Field_{0}_MaxLength", new object[] { j });
                                string strMaxLengthValue = (string)htCachedMetaData[strMaxLength];
                                // set the maximum number of characters property
                                if (strMaxLengthValue != null)
                                {
                                    // MaxLength must parse as an integer; a bad value throws, and
                                    // the outer catch logs the field and skips it.
                                    metaTextField.MaxLength = Convert.ToInt32(strMaxLengthValue);
                                }
                                // set the descripion
                                if (strDescription != null)
                                {
                                    metaTextField.Description = strDescription;
                                }
                                // set the default value property
                                if (strDefaultValue != null)
                                {
                                    metaTextField.DefaultValue = strDefaultValue;
                                }
                                // set the default formula property
                                if (strDefaultFormula != null)
                                {
                                    metaTextField.DefaultFormula = strDefaultFormula;
                                }
                                bIsDescSet = true;
                                bIsDefaultValueSet = true;

                                // commit the changes                            
                                try
                                {
                                    metaTextField.Update();
                                }
                                catch (Exception e)
                                {
                                    errExceptionMsg = e.ToString();
                                    return -1;
                                }
                            }
                            if (metaField is SPFieldMultiLineText)
                            {
                                // Multi-line settings go to SetMultiLineTextFieldProperties. The
                                // flags in this method stay false, so the fallback below assigns
                                // the description and default value and commits.
                                SetMultiLineTextFieldProperties(ref errExceptionMsg, htCachedMetaData, ref metaField, j);
                            }
                        }
                        if (strTypeAsString == "DateTime")
                        {
                            // Display format and calendar type names are parsed against
                            // SPDateTimeFieldFormatType and SPCalendarType; an unknown name
                            // throws, and the outer catch takes over.
                            SPFieldDateTime metaDateField = (SPFieldDateTime)metaField;
                            string strDisplayFormat = string.Format("Field_{0}_DisplayFormat", new object[] { j });
                            string strDisplayFormatValue = (string)htCachedMetaData[strDisplayFormat];
                            if (strDisplayFormatValue != null)
                            {
                                SPDateTimeFieldFormatType spFormat = (SPDateTimeFieldFormatType)Enum.Parse(typeof(SPDateTimeFieldFormatType), strDisplayFormatValue);
                                metaDateField.DisplayFormat = spFormat;
                            }
                            // set the calendar type property
                            string strCalendarType = string.Format("Field_{0}_CalendarType", new object[] { j });
                            string strCalendarTypeValue = (string)htCachedMetaData[strCalendarType];
                            if (strCalendarTypeValue != null)
                            {
                                SPCalendarType spCalendarType = (SPCalendarType)Enum.Parse(typeof(SPCalendarType), strCalendarTypeValue);
                                metaDateField.CalendarType = spCalendarType;
                            }
                            // set the descripion
                            if (strDescription != null)
                            {
                                metaDateField.Description = strDescription;
                            }
                            // set the default value property
                            if (strDefaultValue != null)
                            {
                                metaDateField.DefaultValue = strDefaultValue;
                            }
                            // set the default formula property
                            if (strDefaultFormula != null)
                            {
                                metaDateField.DefaultFormula = strDefaultFormula;
                            }
                            bIsDescSet = true;
                            bIsDefaultValueSet = true;

                            // commit the changes                            
                            try
                            {
                                metaDateField.Update();
                            }
                            catch (Exception e)
                            {
                                errExceptionMsg = e.ToString();
                                return -1;
                            }
                        }
                        if (strTypeAsString == "User")
                        {
                            // set the Multi-valued or Single valued as the case maybe.
                            if (SetSPUserProperties(ref errExceptionMsg, htCachedMetaData, ref metaField, j) < 0)
                            {
                                // A negative result from SetSPUserProperties ends the whole
                                // restore with -1, leaving errExceptionMsg as that method set it.
                                return -1;
                            }
                            //Update options for the SPUser field
                            if (GetSPVersion() == 3)
                            {
                                // Only when GetSPVersion returns 3 are the description and default
                                // value treated as handled. For any other value, the fallback
                                // below assigns them and commits the user field.
                                bIsDescSet = true;
                                bIsDefaultValueSet = true;
                            }


                        }

                        // if the description was not set during field creation set it now
                        if (bIsDescSet == false)
                        {
                            // Reached for types whose branch left the flag false, including types
                            // with no branch at all. The value read earlier is assigned without a
                            // null check.
                            metaField.Description = strDescription;
                        }
                        // if the default value was not set during field creation set it now
                        if (bIsDefaultValueSet == false)
                        {
                            metaField.DefaultValue = strDefaultValue;
                        }
                        // commit the changes
                        try
                        {
                            // The commit runs only for fields that are not deferred, and only when
                            // the fallback actually assigned something. For example, a Number
                            // field sets both flags in its branch and is not committed again here.
                            if (bIsFieldUpdated == false)
                            {
                                if ((bIsDescSet == false) || (bIsDefaultValueSet == false))
                                    metaField.Update();
                            }
                        }
                        catch (Exception e)
                        {
                            errExceptionMsg = e.ToString();
                            return -1;
                        }
                        // If the content type was restored, delink the field from it
                        if (bMetaDataTypeRestored == true)
                        {
                            // DelinkFieldFromContentType receives the field's current title, which
                            // for a lookup is the title set after creation.
                            DelinkFieldFromContentType(ref list, metaField.Title);
                        }
                    }
                }
                catch (Exception e1)
                {
                    // The outer catch logs the failing title and the exception at info level, then
                    // continues with the next index. This covers enum parse failures, bad numbers,
                    // failed casts and field lookups that throw.
                    ManagedLogging.EvEventLogger.Instance.DebugLvl((int)ManagedLogging.EvEventLogger.EvDebugLevel.ELInfo, ManagedLogging.EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name), "Failed to add Field: " + strTitle);
                    ManagedLogging.EvEventLogger.Instance.DebugLvl((int)ManagedLogging.EvEventLogger.EvDebugLevel.ELInfo, ManagedLogging.EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name), "Message: " + e1.Message + " and StackTrace: " + e1.StackTrace);
                }
            }

            // Calculated fields are committed last. A failure only stores its text in
            // errExceptionMsg, replacing any earlier text, and the remaining fields are still
            // updated.
            foreach (SPField field in metaDataFields)
            {
                try
                {
                    field.Update();
                }
                catch (Exception ex)
                {
                    errExceptionMsg = ex.ToString();
                }

            }

            // Workflows are restored after all fields. A negative result is logged as a warning
            // and does not change the return value.
            if (SetSPWorkFlows(ref errExceptionMsg, ref list, htCachedMetaData, listType, workflowAssociation) < 0)
            {
                ManagedLogging.EvEventLogger.Instance.DebugLvl((int)ManagedLogging.EvEventLogger.EvDebugLevel.ELWarn, ManagedLogging.EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name), errExceptionMsg);
            }
            // 0 means the pass over the fields finished, not that every field was restored;
            // per-field failures appear only in the log.
            return 0;
        }

        /// <summary>
        /// Restores list alerts when alertType is 1000 and document alerts for any other value.
        /// Returns 0 on success, and -1 when a required key is missing or anything throws, without
        /// setting errExceptionMsg. Alerts added before a failure are kept.
        /// </summary>
        protected virtual int addAlert(ref string errExceptionMsg, SPList list, SPFile file, Hashtable htCachedMetaData, int alertType)
        {
            const int listAlertType = 1000;
            try
            {
                int totalAlerts = 0;
                // get the total alert count. This is different in case of docAlerts and listalerts
                if (alertType == listAlertType)
                {
                    // A missing total converts to 0, so no alerts are added and the method returns
                    // 0.
                    totalAlerts = Convert.ToInt32((string)htCachedMetaData["TotalListAlerts"]);
                }
                else
                {
                    totalAlerts = Convert.ToInt32((string)htCachedMetaData["TotalDocAlerts"]);
                }
                for (int i = 0; i < totalAlerts; i++)
                {
                    string strProp = "";
                    // get the alert type 
                    if (alertType == listAlertType)
                    {
                        // Key names differ only by prefix; for example, i = 0 gives
                        // "ListAlert_0_Type" or "DocAlert_0_Type".
                        strProp = string.Format("ListAlert_{0}_Type", new object[] { i });
                    }
                    else
                    {
                        strProp = string.Format("DocAlert_{0}_Type", new object[] { i });
                    }
                    string strPropValue = (string)htCachedMetaData[strProp];
                    if (strPropValue == null)
                    {
                        // Every alert needs Type, Title, Frequency, EventType and LoginName
                        // entries; the first missing one ends the method with -1.
                        return -1;
                    }
                    // get the alert title
                    if (alertType == listAlertType)
                    {
                        strProp = string.Format("ListAlert_{0}_Title", new object[] { i });
                    }
                    else
                    {
                        strProp = string.Format("DocAlert_{0}_Title", new object[] { i });
                    }
                    string strTitle = (string)htCachedMetaData[strProp];
                    if (strTitle != null)
                    {
                        strTitle = SPEncode.HtmlDecode(strTitle);
                    }
                    else
                    {
                        return -1;
                    }

                    // get the alert frequency
                    if (alertType == listAlertType)
                    {
                        strProp = string.Format("ListAlert_{0}_Frequency", new object[] { i });
                    }
                    else
                    {
                        strProp = string.Format("DocAlert_{0}_Frequency", new object[] { i });
                    }
                    SPAlertFrequency spEventFreq;
                    string strFreqValue = (string)htCachedMetaData[strProp];
                    if (strFreqValue != null)
                    {
                        // Frequency and event type must be names in SPAlertFrequency and
                        // SPEventType; an unknown name throws, and the catch returns -1.
                        spEventFreq = (SPAlertFrequency)Enum.Parse(typeof(SPAlertFrequency), strFreqValue);
                    }
                    else
                    {
                        return -1;
                    }
                    // get the alert EventType
                    if (alertType == listAlertType)
                    {
                        strProp = string.Format("ListAlert_{0}_EventType", new object[] { i });
                    }
                    else
                    {
                        strProp = string.Format("DocAlert_{0}_EventType", new object[] { i });
                    }
                    SPEventType spType;
                    string strEventTypeValue = (string)htCachedMetaData[strProp];
                    if (strEventTypeValue != null)
                    {
                        spType = (SPEventType)Enum.Parse(typeof(SPEventType), strEventTypeValue);
                    }
                    else
                    {
                        return -1;
                    }
                    // get the user login name for the alert
                    if (alertType == listAlertType)
                    {
                        strProp = string.Format("ListAlert_{0}_LoginName", new object[] { i });
                    }
                    else
                    {
                        strProp = string.Format("DocAlert_{0}_LoginName", new object[] { i });
                    }
                    string strLoginName = (string)htCachedMetaData[strProp];
                    if (strLoginName != null)
                    {
                        // The login is decoded and then compared case-insensitively with each site
                        // user's login.
                        strLoginName = SPEncode.HtmlDecode(strLoginName);
                    }
                    else
                    {
                        return -1;
                    }
                    SPUserCollection oUsers;
                    if (alertType == listAlertType)
                    {
                        // List alerts search the users of the list's site. For list alerts the
                        // file argument is not read.
                        oUsers = list.ParentWeb.Users;
                    }
                    else
                    {
                        // Document alerts search the users of the site containing the file's
                        // folder; a null file throws here, and the catch returns -1.
                        oUsers = file.ParentFolder.ParentWeb.Users;
                    }
                    // get the corresponding user object and use it to set alert
                    foreach (SPUser user in oUsers)
                    {
                        // compare the user login
                        if (user.LoginName.ToLower() == strLoginName.ToLower())
                        {
                            // add the user to the email alert list
                            if (alertType == listAlertType)
                            {
                                // Only the first matching user gets the alert. A login with no
                                // matching user adds nothing and is not treated as an error.
                                user.Alerts.Add(list, spType, spEventFreq);
                                break;
                            }
                            else
                            {
                                user.Alerts.Add(file.Item, spType, spEventFreq);
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The exception is discarded; the caller sees only -1.
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// The body is empty, so calling it leaves the list unchanged; as a protected virtual
        /// method it can be overridden by a derived class. errExceptionMsg and list are passed by
        /// reference but are not assigned here.
        /// </summary>
        protected virtual void UpdateListAdvancedProperties(ref string errExceptionMsg, ref SPList list, Hashtable htCachedMetaData)
        {


        }
    }
}
