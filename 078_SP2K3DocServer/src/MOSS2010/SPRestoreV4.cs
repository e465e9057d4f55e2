/*
 * Restores list settings and field values onto SharePoint lists, extending the previous restore
 * class with features added in a later platform release. Most settings arrive as strings in a
 * hashtable of cached metadata, where flags count only when they equal "true" in any letter case
 * and free text is HTML-decoded before it is written. Taxonomy and document-management classes are
 * reached partly through reflection, and their failures are mostly swallowed so that one missing
 * feature does not stop the rest of a restore. Within the advanced-settings restore, each group of
 * settings has its own try block, and the list is saved once at the end.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Reflection;

using Microsoft.SharePoint;
using Microsoft.SharePoint.Workflow;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebPartPages;
using ManagedLogging;

using SPDocInterface;
namespace MOSS2010
{
	[System.Runtime.InteropServices.Guid("440706C5-748E-4fdc-8613-D1814BA42D07")]	
	public class SPRestoreV4 : MOSS2007.SPRestoreV3
	{
		
		/// <summary>
		/// Adds the two rating fields from the parent web's available fields when the list lacks
		/// them, checking by static name so a repeated restore adds no duplicate. Returns 0 on
		/// success and -1 after logging the message and stack trace of any exception.
		/// </summary>
		protected override int AddRatingFeature(ref string errExceptionMsg, SPList list, Hashtable htCachedMetaData, int nField)
		{
			string strUsersMyRatingId = String.Empty;
			string strGroupRatingId = String.Empty;
            try
            {
                strUsersMyRatingId = "5a14d1ab-1513-48c7-97b3-657a5ba6c742";
                strGroupRatingId = "b1996002-9167-45e5-a4df-b2c41c6723c7";

                // The first field is added to the default view and to all content types.
                SPField spField = list.ParentWeb.AvailableFields[new Guid(strUsersMyRatingId)];
                if (spField != null && list.Fields.ContainsField(spField.StaticName) == false)
                {
                    list.Fields.AddFieldAsXml(spField.SchemaXml, true, Microsoft.SharePoint.SPAddFieldOptions.AddFieldToDefaultView | Microsoft.SharePoint.SPAddFieldOptions.AddToAllContentTypes);
                }
                else
                {
                }

                spField = list.ParentWeb.AvailableFields[new Guid(strGroupRatingId)];
                if (spField != null && list.Fields.ContainsField(spField.StaticName) == false)
                {
                    // The second field goes to all content types but, with false here, not to the
                    // default view.
                    list.Fields.AddFieldAsXml(spField.SchemaXml, false, Microsoft.SharePoint.SPAddFieldOptions.AddToAllContentTypes);
                }
                else
                {
                }
            }
			catch(Exception ex)
			{
				ManagedLogging.EvEventLogger.Instance.DebugLvl(1, ManagedLogging.EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name), ex.Message);
				ManagedLogging.EvEventLogger.Instance.DebugLvl(1, ManagedLogging.EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name), ex.StackTrace);
				return -1;
			}
			return 0;
		}

		/// <summary>
		/// Applies cached list-level settings, then saves the list with a single Update. Flags are
		/// only ever switched on, so a cached "false" or a missing key leaves the list's current
		/// value in place. Every section after the three flags sits in its own try block, so a
		/// failure there skips only that section. An exception outside those blocks is logged, and
		/// the method returns without calling Update.
		/// </summary>
		protected override void RestoreListAdvancedSettings(ref string errExceptionMsg, SPList list, Hashtable htCachedMetaData)
		{
			try
			{
				string strCachedValue = (string) htCachedMetaData["DisableGridEditing"];
			    // ToLower makes the check case-insensitive, so "True" and "TRUE" both enable the
			    // setting.
			    if (strCachedValue != null && strCachedValue.ToLower() == "true")
			    {
			        list.DisableGridEditing = true;
			    }
                else 
                {
                }

                strCachedValue = (string) htCachedMetaData["ExcludeFromOfflineClient"];
			    if (strCachedValue != null && strCachedValue.ToLower() == "true")
			    {
			        list.ExcludeFromOfflineClient = true;
			    }
                else 
                {
                }

                strCachedValue = (string) htCachedMetaData["NavigateForFormsPages"];
			    if (strCachedValue != null && strCachedValue.ToLower() == "true")
			    {
			        list.NavigateForFormsPages = true;
			    }
                else 
                {
                }

				try
				{
                    // An empty string counts as absent, so an existing formula or message is never
                    // cleared.
                    strCachedValue = (string) htCachedMetaData["ValidationFormula"];
			        if (strCachedValue != null && strCachedValue.Length > 0)
			        {
			            list.ValidationFormula = SPEncode.HtmlDecode(strCachedValue);
			        }
                    else 
                    {
                    }

                    strCachedValue = (string) htCachedMetaData["ValidationMessage"];
			        if (strCachedValue != null && strCachedValue.Length > 0)
			        {
				        list.ValidationMessage = SPEncode.HtmlDecode(strCachedValue);
			        }
					else 
                    {
                    }
				}
				catch
				{
				}

				try 
				{
                    // Keyword and metadata-promotion settings are written through reflection,
                    // using a constructor that takes the list, non-public properties and a
                    // non-public Update method.
                    strCachedValue = (string)htCachedMetaData["ListHasKeywordsField"];

                    if (strCachedValue != null && strCachedValue.ToLower() == "true")
                    {
                        // If the assembly or type cannot be found, the following calls throw and
                        // the surrounding catch skips the whole keywords section.
                        Assembly taxAssembly = Assembly.LoadWithPartialName ("Microsoft.SharePoint.Taxonomy");

                        Type type = taxAssembly.GetType ("Microsoft.SharePoint.Taxonomy.MetadataListFieldSettings");

                       object mlfs = type.GetConstructor(new Type [1] {typeof (SPList)}).Invoke (new object [1] {list});

                        string strEnableKeywordsField = (string)htCachedMetaData["EnableKeywordsField"];

                        if (strEnableKeywordsField != null && strEnableKeywordsField.ToLower() == "true")
                        {
                            // Each property is set in its own try block, so a missing property
                            // does not prevent the other one or the final Update.
                            try
                        {
                                type.GetProperty("EnableKeywordsField", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(mlfs, true, null);
                            }
                            catch
                            {
                            }
                        }

                        string strEnableMetadataPromotion = (string)htCachedMetaData["EnableMetadataPromotion"];

                        if (strEnableMetadataPromotion != null && strEnableMetadataPromotion.ToLower() == "true")
                        {
                            try
                            {
                            type.GetProperty("EnableMetadataPromotion", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(mlfs, true, null);
                            }
                            catch
                            {
                            }
                        }
                        // Update is called whenever the list has the keywords field, even if
                        // neither property was set.
                        type.GetMethod("Update", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(mlfs, null);
                    }
                    else
                    {
                    }
                }
				catch
				{
				}

				try 
				{
                    strCachedValue = (string)htCachedMetaData["IsNavSettingsEnabled"];

                    if (strCachedValue != null && strCachedValue.ToLower() == "true")
                    {
                        // The navigation settings XML is HTML-decoded and stored in the root
                        // folder's property bag, which is then saved.
                        string strNavSettingsXml = SPEncode.HtmlDecode((string) htCachedMetaData["NavSettingsXml"]);

                        // Hashtable.Add throws if the key is already present, and the catch below
                        // absorbs it, so a value already stored is left as it was and the folder
                        // is not updated.
                        list.RootFolder.Properties.Add("client_MOSS_MetadataNavigationSettings", strNavSettingsXml);
                        list.RootFolder.Update();
                    }
                    else
                    {
                    }
                }
				catch
				{
				}

				// Column default values
				try 
				{
                    strCachedValue = (string)htCachedMetaData["IsColumnDefaultValuesEnabled"];

                    if (strCachedValue != null && strCachedValue.ToLower() == "true")
                    {
                        string strVarName = "";
                        string strInternalName = "", strDefaultValue = "";
                        int nColDfltValFields = 0;
                        // The count decides how many indexed key pairs are read. For example, "2"
                        // reads ColDfltVal_0_InternalName and ColDfltVal_0_Value, then the same
                        // keys with index 1. A value that Convert.ToInt32 cannot parse throws, and
                        // every column default is skipped.
                        string strTotalColDfltValFields = (string)htCachedMetaData["TotalColDfltValFields"];

                        if (strTotalColDfltValFields != null)
                        {
                            // new MetadataDefaults(list)
                            object[] objParams = new object[] {list};

                        // The assembly is bound by name and a fixed
                        // public key token. A load failure skips all column defaults, because the
                        // outer catch swallows it.
                        Assembly auxAsm = Assembly.LoadWithPartialName("Microsoft.Office.DocumentManagement, Culture=neutral, PublicKeyToken=71e9bce111e9429c");
                        Type auxType = auxAsm.GetType("Microsoft.Office.DocumentManagement.MetadataDefaults", true, true);
                            object hMetadataDefaults = Activator.CreateInstance(auxType, objParams);

                            nColDfltValFields = Convert.ToInt32(strTotalColDfltValFields);

                            for (int i = 0; i < nColDfltValFields; i++)
                            {
                                try 
                                {
                                    // Retrieving the InternalField name
                                    strVarName = "ColDfltVal_" + i.ToString() + "_InternalName";
                                    strInternalName = (string)htCachedMetaData[strVarName];
                                    
                                    // A missing name or value skips only that index, and the loop
                                    // goes on to the next.
                                    if (strInternalName == null)
                                    {
                                        continue;
                                    }

                                    strInternalName = SPEncode.HtmlDecode(strInternalName);

                                    // Retrieving the Default Value
                                    strVarName = "ColDfltVal_" + i.ToString() + "_Value";
                                    strDefaultValue = (string)htCachedMetaData[strVarName];

                                    if (strDefaultValue == null)
                                    {
                                        continue;
                                    }

                                    strDefaultValue = SPEncode.HtmlDecode(strDefaultValue);

                                    // paraeters: storageFolder, strInternalKey, strDefaultValue;
                                    object[] objParams2 = new object[3];
                                    // Defaults are set on the list's root folder, so they apply to
                                    // the whole list and not to one subfolder.
                                    objParams2[0] = list.RootFolder;
                                    objParams2[1] = strInternalName;
                                    objParams2[2] = strDefaultValue;

                                    auxType.InvokeMember("SetFieldDefault", BindingFlags.InvokeMethod, null, hMetadataDefaults, objParams2);
                                }
                                catch
                                {
                                }
                            }

                            // The defaults are saved once after the loop, even when some or all
                            // indexes were skipped.
                            auxType.InvokeMember ("Update", BindingFlags.InvokeMethod, null, hMetadataDefaults, null);
							list.RootFolder.Update();
                        }
                    }
					else
					{
                    }
                }
				catch
				{
				}

				list.Update();
			}
			catch(Exception ex)
			{
				EvEventLogger.Instance.DebugLvl(1, EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name), 
					string.Format("Failed with Msg: {0} and Stack: {1}", ex.Message, ex.StackTrace));
				return;
			}
		}

		/// <summary>
		/// Creates the metadata-defaults object for the item's parent list through reflection,
		/// applies the column defaults to the item and saves it. Every failure, including a missing
		/// assembly, is ignored without logging, and the item is then left unsaved.
		/// </summary>
		protected override void ApplyColmnDfltValSettings(ref string errExceptionMsg, ref SPListItem spListItem)
		{
			try 
			{
                // new MetadataDefaults(list)
                object[] objParams = {spListItem.ParentList};

            Assembly auxAsm = Assembly.LoadWithPartialName("Microsoft.Office.DocumentManagement, Culture=neutral, PublicKeyToken=71e9bce111e9429c");
            Type auxType = auxAsm.GetType("Microsoft.Office.DocumentManagement.MetadataDefaults", true, true);
                object hMetadataDefaults = Activator.CreateInstance(auxType, objParams);

                object[] objParams2 = { spListItem };

                auxType.InvokeMember("ApplyDefaults", BindingFlags.InvokeMethod, null, hMetadataDefaults, objParams2);
                spListItem.Update();
            }
			catch 
			{
			}
		}

		/// <summary>
		/// Extends the base check with two further gallery names. sName must equal the enum
		/// member's name exactly, because the comparison is case-sensitive.
		/// </summary>
		public override bool IsStandardTemplateGallery(string sName)
		{
            if (base.IsStandardTemplateGallery(sName))
            {
                return true;
            }
            
            if (sName == SPListTemplateType.SolutionCatalog.ToString() ||
                sName == SPListTemplateType.ThemeCatalog.ToString())
            {
                return true;
            }

            return false;
		}

		/// <summary>
		/// Adds to the list the field that the parent web's available fields hold under
		/// strDisplayName, then saves the list. Any failure is logged with the full exception text
		/// and is not rethrown.
		/// </summary>
		protected override void VerifyIfFieldExists(ref SPList list, string strInternalName, string strDisplayName)
		{
            try
            {
                list.Fields.Add(list.ParentWeb.AvailableFields[strDisplayName]);
                list.Update();
            }
            catch (Exception ex)
            {
                EvEventLogger.Instance.DebugLvl(1, EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name), string.Format("Failed to add list field {0}", ex.ToString()));
            }
		}

		/// <summary>
		/// Sets a managed-metadata field on an item by finding a term, by name, in the field's term
		/// set. If the internal name is null or empty, the display name is used as the field key.
		/// Exceptions, including a field that is not a TaxonomyField, are logged and not rethrown.
		/// </summary>
		protected override void UpdateTaxonomyField(SPListItem spListItem, string strDisplayName, string strFieldInternalName, string value)
		{
			if(strFieldInternalName == null || strFieldInternalName == ""){
				strFieldInternalName = strDisplayName;
			}

			try 
			{
                Microsoft.SharePoint.Taxonomy.TaxonomyField taxMMS = (Microsoft.SharePoint.Taxonomy.TaxonomyField)spListItem.Fields[strFieldInternalName];

                string termName = "";
                // The term name is the text before the first '|' and after the last ':' within it.
                // For example, "a:b|c" gives "a:b" and then "b". If '|' is missing or comes first,
                // termName stays empty.
                int index = value.IndexOf('|');
                if (index > 0)
                {
                    termName = value.Substring(0, index);
                    index = termName.LastIndexOf (':');
                    if (index > -1) 
                    {
                        termName = termName.Substring (index + 1);
                    }
                }
                if (taxMMS != null && taxMMS.IsTermSetValid)
                {
                    Microsoft.SharePoint.Taxonomy.TaxonomySession session = new Microsoft.SharePoint.Taxonomy.TaxonomySession(spListItem.ParentList.ParentWeb.Site);  //The session object represents information about Managed Metadata Service for a site collection and provides access to a collection of Term Stores contained in the Managed Metadata Service Application.

                    Microsoft.SharePoint.Taxonomy.TermStore termStore = session.TermStores[taxMMS.SspId];  //A term store contains one or more taxonomy hierarchies (sets of terms).

                    Microsoft.SharePoint.Taxonomy.TermSet mms = termStore.GetTermSet(taxMMS.TermSetId);  //TermSet represents metadata about a term set (name, description, add term, etc.)

                    Microsoft.SharePoint.Taxonomy.Term term = null;
                    bool bFound;
                    // The search covers top-level terms and their direct children only. Name
                    // comparison is case-sensitive. When a child matches, it takes the place of a
                    // top-level match in the same group. The loop stops after the first group that
                    // contains a match.
                    foreach (Microsoft.SharePoint.Taxonomy.Term theTerm in mms.Terms)
                    {
                        bFound = false;
                        if (theTerm.Name.Equals(termName))
                        {
                            term = theTerm;
                            bFound = true;
                        }
                        foreach (Microsoft.SharePoint.Taxonomy.Term subTerm in theTerm.Terms)
                        {
                            if (subTerm.Name.Equals(termName))
                            {
                                term = subTerm;
                                bFound = true;
                            }
                        }
                        if (bFound)
                        {
                            break;
                        }
                    }
                    // If no term matched, term is still null when it is passed here.
                    taxMMS.SetFieldValue(spListItem, term);
                }
                else
                {
                }
            }
            catch(Exception ex)
            {
                EvEventLogger.Instance.DebugLvl(1, EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name), string.Format("Failed to set taxonomy field {0}", ex.ToString()));
            }
		}
	}
}
