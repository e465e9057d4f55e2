/*
 * Copies cached metadata onto a SharePoint list that is being restored. There is one method each
 * for general lists, picture libraries, document libraries and XML form libraries. Each reads
 * optional string values from a Hashtable keyed by property name and copies the ones present onto
 * the list. It then restores permissions, either through RestorePrivileges or by replaying
 * numbered PermissionObject entries, and restores anonymous settings. After that it saves the list
 * with Update, then calls AddListMetaData and RestoreListAdvancedSettings. Success returns 0; an
 * escaping exception returns -1 with its text in errExceptionMsg. The empty virtual hooks and the
 * createList overload let a derived class supply version-specific behaviour.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.Services;
using System.Data.SqlClient;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebPartPages;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.Administration;

using System.Security.Principal;
using SPDocInterface;

using ManagedLogging;

namespace SP2K3DocServer
{
	public partial class SPRestore : ISPRestore
	{
		/// <summary>
		/// Applies cached settings to a general list and saves it, then adds metadata with the
		/// OTHER type. Returns 0 when it finishes. Returns -1 if an exception escapes;
		/// errExceptionMsg then holds that exception's full ToString text, replacing anything
		/// gathered earlier.
		/// </summary>
		protected int addOtherListMetaData (ref String errExceptionMsg, SPList list, Hashtable htCachedMetaData, String workflowAssociation)
		{
			try
			{	
			    string sMetaDataValue = "";

				// Every key is optional: a missing key yields null from the Hashtable, and the
				// list keeps its current value for that property.
				sMetaDataValue = (string)htCachedMetaData["Description"];
			    if (sMetaDataValue != null)
				{
					list.Description = sMetaDataValue;
			    }

			    sMetaDataValue = (string)htCachedMetaData["Direction"];
			    if (sMetaDataValue != null)
				{
					list.Direction = sMetaDataValue;
			    }

			    sMetaDataValue = (string)htCachedMetaData["ReadSecurity"];
			    if (sMetaDataValue != null)
				{
					// Convert.ToInt32 throws on non-numeric text such as "abc". That exception
					// reaches the outer catch and abandons the rest of the restore with -1.
					list.ReadSecurity = Convert.ToInt32(sMetaDataValue);
			    }

			    sMetaDataValue = (string)htCachedMetaData["WriteSecurity"];
			    if (sMetaDataValue != null)
				{
					list.WriteSecurity = Convert.ToInt32(sMetaDataValue);
			    }

			    sMetaDataValue = (string)htCachedMetaData["AllowMultiResponses"];
			    if (sMetaDataValue != null)
				{
			        // Only the exact string "False" clears the flag. Any other present value,
			        // including "false" or "0", sets it to true.
			        if (sMetaDataValue == "False")
						list.AllowMultiResponses = false;
			        else
						list.AllowMultiResponses = true;
			    }

			    // The EnableAttachments value is applied only for templates outside this set:
			    // survey, document library, picture library, XML form, and any template that
			    // IsSupportedGallery accepts. For those templates the cached value is ignored.
			    if (list.BaseTemplate != SPListTemplateType.Survey && 
				    list.BaseTemplate != SPListTemplateType.DocumentLibrary && 
				    list.BaseTemplate != SPListTemplateType.PictureLibrary && 
				    list.BaseTemplate != SPListTemplateType.XMLForm &&
                    !IsSupportedGallery(list.BaseTemplate))
				{
					sMetaDataValue = (string)htCachedMetaData["EnableAttachments"];
					if (sMetaDataValue != null)
					{
						if (sMetaDataValue == "False")
							list.EnableAttachments = false;
						else
							list.EnableAttachments = true;
					}
				}

			    sMetaDataValue = (string)htCachedMetaData["EnableModeration"];
			    if (sMetaDataValue != null)
				{
			        if (sMetaDataValue == "False")
						list.EnableModeration = false;
			        else
						list.EnableModeration = true;
			    }

			    sMetaDataValue = (string)htCachedMetaData["EnableVersioning"];
			    if (sMetaDataValue != null)
				{
			        // Unlike the other flags, this comparison ignores case, and only a true value
			        // acts: "False" leaves versioning as it is. The work goes through the virtual
			        // SetListVersioning, which does nothing in this class.
			        if (sMetaDataValue.ToUpper() == "TRUE")
					{
						SetListVersioning(list, true);
			        }
			    }

			    sMetaDataValue = (string)htCachedMetaData["Hidden"];
			    if (sMetaDataValue != null)
				{
			        if (sMetaDataValue == "False")
						list.Hidden = false;
			        else
						list.Hidden = true;
			    }

			    sMetaDataValue = (string)htCachedMetaData["MultipleDataList"];
			    if (sMetaDataValue != null)
				{
			        if (sMetaDataValue == "False")
						list.MultipleDataList = false;
			        else
						list.MultipleDataList = true;
			    }

			    sMetaDataValue = (string)htCachedMetaData["ShowUser"];
			    if (sMetaDataValue != null)
				{
			        if (sMetaDataValue == "False")
						list.ShowUser = false;
			        else
						list.ShowUser = true;
			    }

			    // This sets the same AllowMultiResponses property again, from a second key. When
			    // both keys are present, this later value is the one kept.
			    sMetaDataValue = (string)htCachedMetaData["AllowMultipleResponses"];
			    if (sMetaDataValue != null)
				{
			        if (sMetaDataValue == "False")
						list.AllowMultiResponses = false;
			        else
						list.AllowMultiResponses = true;
			    }

			    sMetaDataValue = (string)htCachedMetaData["OnQuickLaunch"];
			    if (sMetaDataValue != null)
				{
			        if (sMetaDataValue == "False")
						list.OnQuickLaunch = false;
			        else
						list.OnQuickLaunch = true;
			    }

			    // Runs before permissions and before Update, so whatever it assigns is saved by
			    // the Update call below.
			    RestoreMiscellaneousProperties(ref errExceptionMsg, list, htCachedMetaData);

				// There are two permission paths. On version 3 with a cached m_listPermissions,
				// role assignments are restored only when HasUniqueRoleAssignments is exactly
				// "True"; otherwise nothing is restored. In every other case the numbered
				// PermissionObject entries are replayed.
				if (GetSPVersion() == 3 && m_listPermissions != null) 
				{
					if ((string)htCachedMetaData["HasUniqueRoleAssignments"] != null)
						if ((string)htCachedMetaData["HasUniqueRoleAssignments"] == "True")
							RestorePrivileges(list, m_listPermissions);
				}
				else
				{
			        // A missing count converts to 0 (Convert.ToInt32 of a null string), so the
			        // loop body never runs. Entries are 1-based: a count of 2 reads
			        // PermissionObject_1_* and then PermissionObject_2_*.
			        int nTotalPermissionObjects = Convert.ToInt32((string)htCachedMetaData["TotalPermissionObjects"]);
			        for (int i=1; i <= nTotalPermissionObjects; i++)
					{
			            string sMetaDataName = "";
			            sMetaDataName = String.Format("PermissionObject_{0}_Mask", i);
			            // A missing mask also converts to 0, which passes the negative check and
			            // is added as a grant with no rights. Only negative masks are skipped.
			            int nMask = Convert.ToInt32((string)htCachedMetaData[sMetaDataName]);
			            if (nMask < 0)
			                continue;							
						
			            sMetaDataName = String.Format("PermissionObject_{0}_MemberIsUser", i);
			            sMetaDataValue = (string)htCachedMetaData[sMetaDataName];       
			            SPMember member = null;
			            // Only "False" selects a role. A missing or any other MemberIsUser value
			            // takes the user branch, which looks up UserLogin instead.
			            if (sMetaDataValue == "False") // role setting
						{
			                sMetaDataName = String.Format("PermissionObject_{0}_RoleName", i);
			                sMetaDataValue = (string)htCachedMetaData[sMetaDataName];
			                // The Guest role is never re-added from cached entries.
			                if (sMetaDataValue == "Guest")
			                {
			                  continue;
			                }
			                try
			                {
			                    // Roles is looked up by the cached role name. If no such role
			                    // exists on the parent web, this entry is skipped rather than
			                    // failing the whole restore.
			                    member = list.ParentWeb.Roles[sMetaDataValue];
			                }
			                catch
			                {
			                    continue; 
			                }
			            }
						else // user setting
						{					
			                sMetaDataName = String.Format("PermissionObject_{0}_UserLogin", i);
			                sMetaDataValue = (string)htCachedMetaData[sMetaDataName];            
			                try
			                {
			                    // The user is looked up by the cached login. A login that does not
			                    // resolve on the parent web skips only this entry.
			                    member = list.ParentWeb.Users[sMetaDataValue];
			                }
			                catch
			                {                
			                    continue; 
			                }
			            } // user

			            // An error while adding a single permission is swallowed, so the remaining
			            // entries are still processed.
			            try
			            {
			               list.Permissions.Add(member, (SPRights)nMask);
			            }
			            catch(Exception)
			            {
			            }
			        } // for
			    }
			    
			    // Anonymous, advanced and audience targeting settings are applied before Update so
			    // they are saved with it.
			    RestoreAnonymousProperties(ref list, ref htCachedMetaData);

			    UpdateListAdvancedProperties(ref errExceptionMsg, ref list, htCachedMetaData);
				UpdateAudienceTargetingSetting(ref list, htCachedMetaData);
			    
			    // A failed Update does not stop the method: the exception text is kept in
			    // errExceptionMsg and the remaining steps still run.
			    try
			    {
					list.Update();
			    }
			    catch (Exception e1)
			    {
			        errExceptionMsg = e1.ToString(); 
			    }
             
			    try
			    {	
					// A failure here is appended to errExceptionMsg, so an earlier Update error is
					// preserved alongside it.
					AddListMetaData(ref errExceptionMsg, list, htCachedMetaData, (int)METADATA_TYPE.OTHER, workflowAssociation);
			    }
			    catch (Exception e2)
			    {
			        errExceptionMsg = errExceptionMsg + e2.ToString(); 
			    }

                // These two run last, after the list has been saved and its metadata added.
                RestoreRequestAccessOption(ref errExceptionMsg, list, htCachedMetaData);
                RestoreListAdvancedSettings(ref errExceptionMsg, list, htCachedMetaData);

		    }
		    catch (Exception e)
		    {
		        // An exception that escapes, such as a bad number in ReadSecurity or
		        // TotalPermissionObjects, overwrites errExceptionMsg and discards any messages
		        // gathered before it.
		        errExceptionMsg = e.ToString(); 
		        return -1;
		    }

		    return 0;
		}

		/// <summary>
		/// Versioning hook called from addOtherListMetaData. In this class it ignores its arguments
		/// and returns 0, so a cached true has no effect unless a derived class overrides it.
		/// </summary>
		protected virtual int SetListVersioning(SPList list, bool bEnable) 
		{			
		  return 0;
		}    

		/// <summary>
		/// Follows the same pattern as addOtherListMetaData for a picture library. It adds Title,
		/// thumbnail and web image sizes, and the minor version hook, and has no EnableAttachments
		/// step. On failure errExceptionMsg receives only e.Message.
		/// </summary>
		protected int addPictureLibraryMetaData(ref String errExceptionMsg, SPPictureLibrary pictureLibrary, Hashtable htCachedMetaData, String workflowAssociation)
		{
			string  sMetaDataValue;

			try
			{
			    sMetaDataValue = (string)htCachedMetaData["Title"];       
			    if (sMetaDataValue != null)
				{
					pictureLibrary.Title = sMetaDataValue;		
			    }

			    sMetaDataValue = (string)htCachedMetaData["Description"];              
			    if (sMetaDataValue != null)
				{
					pictureLibrary.Description = sMetaDataValue;		
				}

			    sMetaDataValue = (string)htCachedMetaData["Direction"];              
			    if (sMetaDataValue != null)
				{
					pictureLibrary.Direction = sMetaDataValue;	
				}

			    sMetaDataValue = (string)htCachedMetaData["ReadSecurity"];
			    if (sMetaDataValue != null)
				{
					pictureLibrary.ReadSecurity = Convert.ToInt32(sMetaDataValue);
			    }

			    sMetaDataValue = (string)htCachedMetaData["WriteSecurity"];
			    if (sMetaDataValue != null)
				{
					pictureLibrary.WriteSecurity = Convert.ToInt32(sMetaDataValue);
			    }

			    sMetaDataValue = (string)htCachedMetaData["AllowMultiResponses"];
			    if (sMetaDataValue != null)
				{
			        if (sMetaDataValue == "False")
						pictureLibrary.AllowMultiResponses = false;
			        else
						pictureLibrary.AllowMultiResponses = true;
			    }

			    sMetaDataValue = (string)htCachedMetaData["EnableModeration"];
			    if (sMetaDataValue != null)
				{
			        if (sMetaDataValue == "False")
						pictureLibrary.EnableModeration = false;
			        else
						pictureLibrary.EnableModeration = true;
			    }
			   
			    sMetaDataValue = (string)htCachedMetaData["EnableVersioning"];
			    if (sMetaDataValue != null) 
				{
			        // Here EnableVersioning is assigned directly rather than through
			        // SetListVersioning, so "False" does clear it.
			        if (sMetaDataValue == "False")
						pictureLibrary.EnableVersioning = false;
			        else
						pictureLibrary.EnableVersioning = true;			   
			    }

				// SPPictureLibrary converts implicitly to SPDocumentLibrary. A separate variable
				// is needed because a ref argument must be a variable of exactly the parameter's
				// type.
				SPDocumentLibrary documentLibrary = pictureLibrary;
			    UpdateMinorVersionSetting(ref htCachedMetaData, ref documentLibrary);

				sMetaDataValue = (string)htCachedMetaData["Hidden"];
			    if (sMetaDataValue != null)
				{
			        if (sMetaDataValue == "False")
						pictureLibrary.Hidden = false;
			        else
						pictureLibrary.Hidden = true;			   
			    }

			    sMetaDataValue = (string)htCachedMetaData["MultipleDataList"];
			    if (sMetaDataValue != null)
				{
			        if (sMetaDataValue == "False")
						pictureLibrary.MultipleDataList = false;
			        else
						pictureLibrary.MultipleDataList = true;	
			    }

			    sMetaDataValue = (string)htCachedMetaData["ShowUser"];
			    if (sMetaDataValue != null)
				{
			        if (sMetaDataValue == "False")
						pictureLibrary.ShowUser = false;
			        else
						pictureLibrary.ShowUser = true;			   
			    }

			    // Sizes are parsed as integers; text that is not a number aborts the method
			    // through the outer catch.
			    sMetaDataValue = (string)htCachedMetaData["ThumbnailSize"];
			    if (sMetaDataValue != null)
				{
					pictureLibrary.ThumbnailSize = Convert.ToInt32(sMetaDataValue);
			    }

			    sMetaDataValue = (string)htCachedMetaData["WebImageHeight"];      
			    if (sMetaDataValue != null)
				{
					pictureLibrary.WebImageHeight = Convert.ToInt32(sMetaDataValue);
				}

			    sMetaDataValue = (string)htCachedMetaData["WebImageWidth"];       
			    if (sMetaDataValue != null)
				{
					pictureLibrary.WebImageWidth = Convert.ToInt32(sMetaDataValue);
			    }

			    sMetaDataValue = (string)htCachedMetaData["OnQuickLaunch"];
			    if (sMetaDataValue != null)
				{
			        if (sMetaDataValue == "False")
						pictureLibrary.OnQuickLaunch = false;
			        else
						pictureLibrary.OnQuickLaunch = true;
			    }

				if (GetSPVersion() == 3 && m_listPermissions != null) 
				{
					if ((string)htCachedMetaData["HasUniqueRoleAssignments"] != null)
						if ((string)htCachedMetaData["HasUniqueRoleAssignments"] == "True")
							RestorePrivileges(pictureLibrary, m_listPermissions);
				}
				else
				{
			        // This replay loop works the same way as in the general list path. A missing
			        // count gives no entries, negative masks and the Guest role are skipped, and
			        // unresolved members and failed adds are ignored.
			        int nTotalPermissionObjects = Convert.ToInt32((string)htCachedMetaData["TotalPermissionObjects"]);
			        for (int i=1; i <= nTotalPermissionObjects; i++)
					{
			            string sMetaDataName = "";
			            sMetaDataName = String.Format("PermissionObject_{0}_Mask", i);
			            int nMask = Convert.ToInt32((string)htCachedMetaData[sMetaDataName]);
			            if (nMask < 0)
			                continue;							
						
			            sMetaDataName = String.Format("PermissionObject_{0}_MemberIsUser", i);
			            sMetaDataValue = (string)htCachedMetaData[sMetaDataName];       
			            SPMember member = null;
			            if (sMetaDataValue == "False") // role setting
						{
			                sMetaDataName = String.Format("PermissionObject_{0}_RoleName", i);
			                sMetaDataValue = (string)htCachedMetaData[sMetaDataName];
			                if (sMetaDataValue == "Guest")
			                {
			                  continue;
			                }
			                try
			                {
			                    member = pictureLibrary.ParentWeb.Roles[sMetaDataValue];
			                }
			                catch
			                {
			                    continue; 
			                }
			            }
						else // user setting
						{					
			                sMetaDataName = String.Format("PermissionObject_{0}_UserLogin", i);
			                sMetaDataValue = (string)htCachedMetaData[sMetaDataName];            
			                try
			                {
			                    member = pictureLibrary.ParentWeb.Users[sMetaDataValue];
			                }
			                catch
			                {                
			                    continue; 
			                }
			            } // user

			            try
			            {
			               pictureLibrary.Permissions.Add(member, (SPRights)nMask);
			            }
			            catch(Exception)
			            {
			            }
			        } // for
			    }
			    
				// RestoreAnonymousProperties takes ref SPList, so an SPList variable is needed; it
				// is reused later for RestoreListAdvancedSettings.
				SPList list = pictureLibrary;
				RestoreAnonymousProperties(ref list, ref htCachedMetaData);


			    // Update is not guarded here: a failure skips every later step and returns -1.
			    pictureLibrary.Update();
				
				// Request access options are restored after the save but before AddListMetaData,
				// an order that differs from the general list path.
				RestoreRequestAccessOption(ref errExceptionMsg, pictureLibrary, htCachedMetaData);
			    
			    // AddListMetaData failures are discarded entirely, leaving errExceptionMsg
			    // unchanged.
			    try
			    {
					AddListMetaData(ref errExceptionMsg, pictureLibrary, htCachedMetaData, (int)METADATA_TYPE.PICTURE_LIBRARY, workflowAssociation);
			    }
			    catch
			    {
			            
			    }
			   
				// Runs last, using the SPList variable that refers to the same picture library.
				RestoreListAdvancedSettings(ref errExceptionMsg, list, htCachedMetaData);
			}
			catch (Exception e)
			{
				errExceptionMsg = e.Message;
				return -1;
			}

			return 0;
		}

		/// <summary>
		/// Empty hook that addDocumentLibraryMetaData calls just before Update. A derived class can
		/// override it to apply further library settings, which the following Update then saves.
		/// </summary>
		protected virtual void UpdateDocLibAdvancedProperties(ref String errExceptionMsg, ref SPDocumentLibrary documentLibrary, Hashtable htCachedMetaData)
		{

		}

		/// <summary>
		/// Empty hook called right after EnableVersioning is restored for picture, document and XML
		/// form libraries. Both arguments are passed by ref, so an override may replace either one.
		/// </summary>
		protected virtual void UpdateMinorVersionSetting(ref Hashtable htCachedMetaData, ref SPDocumentLibrary documentLibrary)
		{	
		}

		/// <summary>
		/// Empty hook that addDocumentLibraryMetaData calls after the library has been saved.
		/// </summary>
		protected virtual void UpdateRMSProperties(ref String errExceptionMsg, ref SPList list, Hashtable htCachedMetaData)
		{
		}

		/// <summary>
		/// Restores a document library in stages. Before Update it sets basic properties, event
		/// sink fields, flags, permissions and anonymous settings. After Update it restores request
		/// access, audience targeting and RMS settings, and adds metadata. ForceCheckout is set
		/// last, on version 3 only. Returns 0, or -1 with e.Message when an exception escapes.
		/// </summary>
		protected int addDocumentLibraryMetaData(ref String errExceptionMsg, SPDocumentLibrary documentLibrary, Hashtable htCachedMetaData, String workflowAssociation)
		{
			String sMetaDataValue;

			try
			{         
			    sMetaDataValue = (string)htCachedMetaData["Title"];           
			    if (sMetaDataValue != null)
					documentLibrary.Title = sMetaDataValue;            

			    sMetaDataValue = (string)htCachedMetaData["Description"];      
			    if (sMetaDataValue != null)
					documentLibrary.Description = sMetaDataValue;          
			    
			    sMetaDataValue = (string)htCachedMetaData["Direction"];       
			    if (sMetaDataValue != null)
					documentLibrary.Direction = sMetaDataValue;            

			    sMetaDataValue = (string)htCachedMetaData["ReadSecurity"];           
			    if (sMetaDataValue != null)
					documentLibrary.ReadSecurity = Convert.ToInt32(sMetaDataValue);	
              
			    sMetaDataValue = (string)htCachedMetaData["WriteSecurity"];          
			    if (sMetaDataValue != null)
					documentLibrary.WriteSecurity = Convert.ToInt32(sMetaDataValue);


				// The three event sink assignments share one try with an empty catch. If one
				// throws, the later ones in this block are skipped and the restore continues.
				try
				{
				sMetaDataValue = (string)htCachedMetaData["EventSinkAssembly"];          
				if (sMetaDataValue != null)
					documentLibrary.EventSinkAssembly = sMetaDataValue;	

				sMetaDataValue = (string)htCachedMetaData["EventSinkClass"];          
				if (sMetaDataValue != null)
					documentLibrary.EventSinkClass = sMetaDataValue;	

				sMetaDataValue = (string)htCachedMetaData["EventSinkData"];          
				if (sMetaDataValue != null)
					documentLibrary.EventSinkData = sMetaDataValue;	
				}
				catch
				{}

			    sMetaDataValue = (string)htCachedMetaData["AllowMultiResponses"];     
			    if (sMetaDataValue != null)
				{
			        if (sMetaDataValue == "False")
						documentLibrary.AllowMultiResponses = false;
			        else
						documentLibrary.AllowMultiResponses = true;
			    }

			    sMetaDataValue = (string)htCachedMetaData["EnableModeration"];     
			    if (sMetaDataValue != null)
				{
			        if (sMetaDataValue == "False")
						documentLibrary.EnableModeration = false;
			        else
						documentLibrary.EnableModeration = true;
			    }
	            
			    sMetaDataValue = (string)htCachedMetaData["EnableVersioning"];      
			    if (sMetaDataValue != null)
				{
			        if (sMetaDataValue == "False")
						documentLibrary.EnableVersioning = false;
			        else
						documentLibrary.EnableVersioning = true;
				}

			    // Called after EnableVersioning has been set, so an override sees the restored
			    // versioning state.
			    UpdateMinorVersionSetting(ref htCachedMetaData, ref documentLibrary);

				sMetaDataValue = (string)htCachedMetaData["Hidden"];      
			    if (sMetaDataValue != null)
				{
			        if (sMetaDataValue == "False")
						documentLibrary.Hidden = false;
			        else
						documentLibrary.Hidden = true;
			    }

			    sMetaDataValue = (string)htCachedMetaData["MultipleDataList"];      
			    if (sMetaDataValue != null)
				{
			        if (sMetaDataValue == "False")
						documentLibrary.MultipleDataList = false;
			        else
						documentLibrary.MultipleDataList = true;
			    }

			    sMetaDataValue = (string)htCachedMetaData["ShowUser"];      
			    if (sMetaDataValue != null)
				{
			        if (sMetaDataValue == "False")
						documentLibrary.ShowUser = false;
			        else
						documentLibrary.ShowUser = true;
			    }

			    sMetaDataValue = (string)htCachedMetaData["EmailInsertsFolder"];      
			    if (sMetaDataValue != null)
					documentLibrary.EmailInsertsFolder = sMetaDataValue;

			    sMetaDataValue = (string)htCachedMetaData["IsCatalog"];      
			    if (sMetaDataValue != null)
				{
			        if (sMetaDataValue == "False")
						documentLibrary.IsCatalog = false;
			        else
						documentLibrary.IsCatalog = true;
			    }

			    sMetaDataValue = (string)htCachedMetaData["OnQuickLaunch"];      
			    if (sMetaDataValue != null)
				{
			        if (sMetaDataValue == "False")
						documentLibrary.OnQuickLaunch = false;
			        else
						documentLibrary.OnQuickLaunch = true;
			    }


				// Permissions are restored along the same two paths as in addOtherListMetaData.
				if (GetSPVersion() == 3 && m_listPermissions != null) 
				{
					if ((string)htCachedMetaData["HasUniqueRoleAssignments"] != null)
						if ((string)htCachedMetaData["HasUniqueRoleAssignments"] == "True")
							RestorePrivileges(documentLibrary, m_listPermissions);
				}
				else
				{
			        // This is the same numbered-entry replay as for general lists, with the same
			        // skipping rules.
			        int nTotalPermissionObjects = Convert.ToInt32((string)htCachedMetaData["TotalPermissionObjects"]);
			        for (int i=1; i <= nTotalPermissionObjects; i++)
					{
			            string sMetaDataName = "";
			            sMetaDataName = String.Format("PermissionObject_{0}_Mask", i);
			            int nMask = Convert.ToInt32((string)htCachedMetaData[sMetaDataName]);
			            if (nMask < 0)
			                continue;							
						
			            sMetaDataName = String.Format("PermissionObject_{0}_MemberIsUser", i);
			            sMetaDataValue = (string)htCachedMetaData[sMetaDataName];       
			            SPMember member = null;
			            if (sMetaDataValue == "False") // role setting
						{
			                sMetaDataName = String.Format("PermissionObject_{0}_RoleName", i);
			                sMetaDataValue = (string)htCachedMetaData[sMetaDataName];
			                if (sMetaDataValue == "Guest")
			                {
			                  continue;
			                }
			                try
			                {
			                    member = documentLibrary.ParentWeb.Roles[sMetaDataValue];
			                }
			                catch
			                {
			                    continue; 
			                }
			            }
						else // user setting
						{					
			                sMetaDataName = String.Format("PermissionObject_{0}_UserLogin", i);
			                sMetaDataValue = (string)htCachedMetaData[sMetaDataName];            
			                try
			                {
			                    member = documentLibrary.ParentWeb.Users[sMetaDataValue];
			                }
			                catch
			                {                
			                    continue; 
			                }
			            } // user

			            try
			            {
			               documentLibrary.Permissions.Add(member, (SPRights)nMask);
			            }
			            catch(Exception)
			            {
			            }
			        } // for
			    }

				// An SPList variable is required for the ref parameter. It refers to the same
				// library and is reused at the end for RestoreListAdvancedSettings.
				SPList anonymousList = documentLibrary;
				RestoreAnonymousProperties(ref anonymousList, ref htCachedMetaData);
				
				UpdateDocLibAdvancedProperties(ref errExceptionMsg, ref documentLibrary, htCachedMetaData);
				
			    // Update is not guarded: a failure returns -1 and skips every step after it,
			    // including metadata and ForceCheckout.
			    documentLibrary.Update();

				// Another SPList variable for the ref calls below; it also refers to the same
				// library object.
				SPList list = documentLibrary;
				RestoreRequestAccessOption(ref errExceptionMsg, list, htCachedMetaData);	
				UpdateAudienceTargetingSetting(ref list, htCachedMetaData);
				UpdateRMSProperties(ref errExceptionMsg, ref list, htCachedMetaData);
			    
			    try
			    {
					// A failure here is appended to errExceptionMsg and the method continues with
					// the remaining steps.
					AddListMetaData(ref errExceptionMsg, list, htCachedMetaData, (int)METADATA_TYPE.DOCUMENT_LIBRARY, workflowAssociation);
			    }
			    catch (Exception e2)
			    {
			        errExceptionMsg = errExceptionMsg + e2.ToString(); 
			    }
				
				RestoreListAdvancedSettings(ref errExceptionMsg, anonymousList, htCachedMetaData);

				// ForceCheckout is restored only on version 3, only for exactly "True", and only
				// after all other settings and metadata.
				if (GetSPVersion() == 3)
				{
					sMetaDataValue = (string)htCachedMetaData["ForceCheckout"];      
					if (sMetaDataValue != null && sMetaDataValue == "True")
						RestoreDocLibForceCheckout(ref list);
				}

		    }
		    catch (Exception e)
		    {
		        errExceptionMsg = e.Message;
		        return -1;
		    }

		    return 0;
		}

		/// <summary>
		/// Restores an XML form library received as SPList. It casts to SPDocumentLibrary for the
		/// email folder and the minor version hook. Metadata is added with the DOCUMENT_LIBRARY
		/// type, the same value document libraries use.
		/// </summary>
		protected int addXMLFormLibraryMetaData(ref String errExceptionMsg, SPList xmlFormLibrary, Hashtable htCachedMetaData, String workflowAssociation)
		{
			String sMetaDataValue;

			try
			{
			    sMetaDataValue = (string)htCachedMetaData["Title"];           
			    if (sMetaDataValue != null)
					xmlFormLibrary.Title = sMetaDataValue;            

			    sMetaDataValue = (string)htCachedMetaData["Description"];      
			    if (sMetaDataValue != null)
					xmlFormLibrary.Description = sMetaDataValue;          

			    sMetaDataValue = (string)htCachedMetaData["Direction"];       
			    if (sMetaDataValue != null)
					xmlFormLibrary.Direction = sMetaDataValue;            

			    sMetaDataValue = (string)htCachedMetaData["ReadSecurity"];           
			    if (sMetaDataValue != null)
					xmlFormLibrary.ReadSecurity = Convert.ToInt32(sMetaDataValue);	

			    sMetaDataValue = (string)htCachedMetaData["WriteSecurity"];          
			    if (sMetaDataValue != null)
					xmlFormLibrary.WriteSecurity = Convert.ToInt32(sMetaDataValue);


				try
				{
				sMetaDataValue = (string)htCachedMetaData["EventSinkAssembly"];          
				if (sMetaDataValue != null)
					xmlFormLibrary.EventSinkAssembly = sMetaDataValue;	

				sMetaDataValue = (string)htCachedMetaData["EventSinkClass"];          
				if (sMetaDataValue != null)
					xmlFormLibrary.EventSinkClass = sMetaDataValue;	

				sMetaDataValue = (string)htCachedMetaData["EventSinkData"];          
				if (sMetaDataValue != null)
					xmlFormLibrary.EventSinkData = sMetaDataValue;	
				}
				catch
				{}


				// The cast sits inside a try, so a list that is not an SPDocumentLibrary simply
				// skips EmailInsertsFolder.
				try
				{
					SPDocumentLibrary formLibrary = (SPDocumentLibrary)xmlFormLibrary;
					sMetaDataValue = (string)htCachedMetaData["EmailInsertsFolder"];
					if (sMetaDataValue != null)
						formLibrary.EmailInsertsFolder = sMetaDataValue;
				}
				catch
				{}

			    sMetaDataValue = (string)htCachedMetaData["AllowMultiResponses"];     
			    if (sMetaDataValue != null)
				{
			        if (sMetaDataValue == "False")
						xmlFormLibrary.AllowMultiResponses = false;
			        else
						xmlFormLibrary.AllowMultiResponses = true;
			    }

			    sMetaDataValue = (string)htCachedMetaData["EnableModeration"];     
			    if (sMetaDataValue != null)
				{
			        if (sMetaDataValue == "False")
						xmlFormLibrary.EnableModeration = false;
			        else
						xmlFormLibrary.EnableModeration = true;
			    }

			    sMetaDataValue = (string)htCachedMetaData["EnableVersioning"];      
			    if (sMetaDataValue != null)
				{
			        if (sMetaDataValue == "False")
						xmlFormLibrary.EnableVersioning = false;
			        else
						xmlFormLibrary.EnableVersioning = true;
				}

				// This cast is not guarded: if the list is not an SPDocumentLibrary, the
				// InvalidCastException reaches the outer catch and the method returns -1.
				SPDocumentLibrary documentLibrary = (SPDocumentLibrary)xmlFormLibrary;
			    UpdateMinorVersionSetting(ref htCachedMetaData, ref documentLibrary);

				sMetaDataValue = (string)htCachedMetaData["Hidden"];      
			    if (sMetaDataValue != null)
				{
			        if (sMetaDataValue == "False")
						xmlFormLibrary.Hidden = false;
			        else
						xmlFormLibrary.Hidden = true;
			    }

			    sMetaDataValue = (string)htCachedMetaData["MultipleDataList"];      
			    if (sMetaDataValue != null)
				{
			        if (sMetaDataValue == "False")
						xmlFormLibrary.MultipleDataList = false;
			        else
						xmlFormLibrary.MultipleDataList = true;
			    }

			    sMetaDataValue = (string)htCachedMetaData["ShowUser"];      
			    if (sMetaDataValue != null)
				{
			        if (sMetaDataValue == "False")
						xmlFormLibrary.ShowUser = false;
			        else
						xmlFormLibrary.ShowUser = true;
			    }

			    sMetaDataValue = (string)htCachedMetaData["OnQuickLaunch"];      
			    if (sMetaDataValue != null)
				{
			        if (sMetaDataValue == "False")
						xmlFormLibrary.OnQuickLaunch = false;
			        else
						xmlFormLibrary.OnQuickLaunch = true;
			    }

				if (GetSPVersion() == 3 && m_listPermissions != null) 
				{
					if ((string)htCachedMetaData["HasUniqueRoleAssignments"] != null)
						if ((string)htCachedMetaData["HasUniqueRoleAssignments"] == "True")
							RestorePrivileges(xmlFormLibrary, m_listPermissions);
				}
				else
				{
			        // Numbered permission entries are replayed with the same skipping rules as in
			        // the other methods.
			        int nTotalPermissionObjects = Convert.ToInt32((string)htCachedMetaData["TotalPermissionObjects"]);
			        for (int i=1; i <= nTotalPermissionObjects; i++)
					{
			            string sMetaDataName = "";
			            sMetaDataName = String.Format("PermissionObject_{0}_Mask", i);
			            int nMask = Convert.ToInt32((string)htCachedMetaData[sMetaDataName]);
			            if (nMask < 0)
			                continue;							
						
			            sMetaDataName = String.Format("PermissionObject_{0}_MemberIsUser", i);
			            sMetaDataValue = (string)htCachedMetaData[sMetaDataName];       
			            SPMember member = null;
			            if (sMetaDataValue == "False") // role setting
						{
			                sMetaDataName = String.Format("PermissionObject_{0}_RoleName", i);
			                sMetaDataValue = (string)htCachedMetaData[sMetaDataName];
			                if (sMetaDataValue == "Guest")
			                {
			                  continue;
			                }
			                try
			                {
			                    member = xmlFormLibrary.ParentWeb.Roles[sMetaDataValue];
			                }
			                catch
			                {
			                    continue; 
			                }
			            }
						else // user setting
						{					
			                sMetaDataName = String.Format("PermissionObject_{0}_UserLogin", i);
			                sMetaDataValue = (string)htCachedMetaData[sMetaDataName];            
			                try
			                {
			                    member = xmlFormLibrary.ParentWeb.Users[sMetaDataValue];
			                }
			                catch
			                {                
			                    continue; 
			                }
			            } // user

			            try
			            {
			               xmlFormLibrary.Permissions.Add(member, (SPRights)nMask);
			            }
			            catch(Exception)
			            {
			            }
			        } // for
			    }

				// xmlFormLibrary is already declared as SPList, so it is passed by ref directly;
				// the callee could replace the reference used by every later step.
				RestoreAnonymousProperties(ref xmlFormLibrary, ref htCachedMetaData);
			   
			    // Update is not guarded, as in the picture library path: a failure returns -1 and
			    // skips the remaining steps.
			    xmlFormLibrary.Update();
				
				RestoreRequestAccessOption(ref errExceptionMsg, xmlFormLibrary, htCachedMetaData);			    
			    
			    try
			    {		
					AddListMetaData(ref errExceptionMsg, xmlFormLibrary, htCachedMetaData, (int)METADATA_TYPE.DOCUMENT_LIBRARY, workflowAssociation);			        
			    }
			    catch (Exception e3)
			    {
			        // The exception text is captured in a local that is never read, so
			        // AddListMetaData failures leave errExceptionMsg unchanged.
			        String sErrorMessage = e3.ToString();
			    }
			    RestoreListAdvancedSettings(ref errExceptionMsg, xmlFormLibrary, htCachedMetaData);
		    }
		    catch (Exception e)
		    {
		        errExceptionMsg = e.Message;
		        return -1;
		    }

		    return 0;			
		}

		/// <summary>
		/// Overload for callers that have no workflow association. It forwards an empty string to
		/// the createList overload that takes one, and being virtual, a derived class can change
		/// this default.
		/// </summary>
		protected virtual int createList(ref String errExceptionMsg, SPWeb srcWeb, String docLibName, Hashtable htCachedMetaData, int type)
		{
			String workflowAssociation = "";
			return createList(ref errExceptionMsg, srcWeb, docLibName, htCachedMetaData, type, workflowAssociation);
		}
	}
}
