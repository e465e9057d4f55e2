/*
 * Restores saved settings onto SharePoint lists and libraries from a Hashtable of string values
 * keyed by property name, with one method each for general lists, picture libraries, document
 * libraries and XML form libraries. Each method copies the keys that are present onto the object,
 * restores permissions either through RestorePrivileges or by replaying numbered PermissionObject_
 * entries, calls RestoreAnonymousProperties and commits with Update. After the commit it runs
 * AddListMetaData, RestoreRequestAccessOption and RestoreListAdvancedSettings on the saved list.
 * Boolean values become false only for the exact text "False"; any other present value makes them
 * true, and a missing key leaves the property as it is. Each method returns 0, or -1 with
 * exception text in errExceptionMsg when an error escapes its inner handlers.
 */
namespace SP2K3DocServer
{
    using Microsoft.SharePoint;
    using Microsoft.SharePoint.Taxonomy;
    using Microsoft.SharePoint.WebPartPages;
    using SPDocInterface;
    using System;
    using System.Collections;
    using System.DirectoryServices;
    using System.Web;
    using System.Web.Services;
    using System.Web.Services.Description;
    using System.Web.Services.Protocols;

    public partial class SPRestore : ISPRestore
    {
        /// <summary>
        /// Applies cached settings to a general SPList and returns 0, or -1 with errExceptionMsg
        /// set to the full exception text including the stack trace. Unlike the library methods
        /// below, it also calls RestoreMiscellaneousProperties, UpdateListAdvancedProperties and
        /// UpdateAudienceTargetingSetting before the commit, and it passes 4 as the fourth argument
        /// of AddListMetaData.
        /// </summary>
        protected int addOtherListMetaData(ref string errExceptionMsg, SPList list, Hashtable htCachedMetaData, string workflowAssociation)
        {
            try
            {
                // Every key below is optional: Hashtable returns null for a missing key, and that
                // leaves the list's current value untouched. The cast to string throws if a value
                // of another type was cached, and that exception ends the method with -1.
                string str = "";
                str = (string)htCachedMetaData["Direction"];
                if (str != null)
                {
                    list.Direction = str;
                }
                // ReadSecurity and WriteSecurity take the cached number as it is, with no range
                // check here. Convert.ToInt32 throws FormatException for non-numeric text such as
                // "abc", which aborts the rest of the restore with -1.
                str = (string)htCachedMetaData["ReadSecurity"];
                if (str != null)
                {
                    list.ReadSecurity = Convert.ToInt32(str);
                }
                str = (string)htCachedMetaData["WriteSecurity"];
                if (str != null)
                {
                    list.WriteSecurity = Convert.ToInt32(str);
                }
                str = (string)htCachedMetaData["AllowMultiResponses"];
                if (str != null)
                {
                    // Only the exact, case-sensitive text "False" clears the flag. Any other
                    // present value, including "false" or "0", sets it to true, and every other
                    // plain flag in this file follows the same rule.
                    if (str == "False")
                    {
                        list.AllowMultiResponses = false;
                    }
                    else
                    {
                        list.AllowMultiResponses = true;
                    }
                }
                // Attachments are restored only when the template is not a survey, document
                // library, picture library or XML form, and IsSupportedGallery returns false for
                // it. For any of those templates the EnableAttachments key is ignored even when it
                // is present.
                if ((list.BaseTemplate != SPListTemplateType.Survey) && (list.BaseTemplate != SPListTemplateType.DocumentLibrary) && (list.BaseTemplate != SPListTemplateType.PictureLibrary) && (list.BaseTemplate != SPListTemplateType.XMLForm) && (!IsSupportedGallery(list.BaseTemplate)))
                {
                    str = (string)htCachedMetaData["EnableAttachments"];
                    if (str != null)
                    {
                        if (str == "False")
                        {
                            list.EnableAttachments = false;
                        }
                        else
                        {
                            list.EnableAttachments = true;
                        }
                    }
                }
                str = (string)htCachedMetaData["EnableModeration"];
                if (str != null)
                {
                    if (str == "False")
                    {
                        list.EnableModeration = false;
                    }
                    else
                    {
                        list.EnableModeration = true;
                    }
                }
                str = (string)htCachedMetaData["EnableVersioning"];
                // Versioning is only ever switched on here. ToUpper makes "true" and "True" both
                // match, while "False" or any other value leaves versioning as it is. The work
                // goes to SetListVersioning, which does nothing in this class unless a subclass
                // overrides it.
                if ((str != null) && (str.ToUpper() == "TRUE"))
                {
                    this.SetListVersioning(list, true);
                }
                str = (string)htCachedMetaData["Hidden"];
                if (str != null)
                {
                    if (str == "False")
                    {
                        list.Hidden = false;
                    }
                    else
                    {
                        list.Hidden = true;
                    }
                }
                str = (string)htCachedMetaData["MultipleDataList"];
                if (str != null)
                {
                    if (str == "False")
                    {
                        list.MultipleDataList = false;
                    }
                    else
                    {
                        list.MultipleDataList = true;
                    }
                }
                str = (string)htCachedMetaData["ShowUser"];
                if (str != null)
                {
                    if (str == "False")
                    {
                        list.ShowUser = false;
                    }
                    else
                    {
                        list.ShowUser = true;
                    }
                }
                // AllowMultipleResponses is read after AllowMultiResponses and writes the same
                // property, so when both keys are cached this later value decides the result.
                str = (string)htCachedMetaData["AllowMultipleResponses"];
                if (str != null)
                {
                    if (str == "False")
                    {
                        list.AllowMultiResponses = false;
                    }
                    else
                    {
                        list.AllowMultiResponses = true;
                    }
                }
                str = (string)htCachedMetaData["OnQuickLaunch"];
                if (str != null)
                {
                    if (str == "False")
                    {
                        list.OnQuickLaunch = false;
                    }
                    else
                    {
                        list.OnQuickLaunch = true;
                    }
                }
                // Runs before the permission restore and before Update, so any change it makes to
                // the list object is saved by that commit.
                this.RestoreMiscellaneousProperties(ref errExceptionMsg, list, htCachedMetaData);
                // With version 3 and a loaded m_listPermissions, permissions are restored only for
                // a list whose HasUniqueRoleAssignments value is exactly "True"; otherwise nothing
                // changes here. In every other case, including version 3 with m_listPermissions
                // null, the numbered PermissionObject_ entries are replayed instead.
                if (this.GetSPVersion() == 3 && this.m_listPermissions != null)
                {
                    if ((htCachedMetaData["HasUniqueRoleAssignments"] != null) &&
                        ((string)htCachedMetaData["HasUniqueRoleAssignments"] == "True"))
                    {
                        // The permissions come from instance state rather than from
                        // htCachedMetaData, so they must already be loaded into m_listPermissions
                        // when this method is called.
                        this.RestorePrivileges(list, this.m_listPermissions);
                    }
                }
                else
                {
                    // Convert.ToInt32 of a null string yields 0, so a missing
                    // TotalPermissionObjects runs the loop zero times. Entries are numbered from
                    // 1: with a count of 2 the loop reads the PermissionObject_1_ keys and then
                    // the PermissionObject_2_ keys.
                    int num = Convert.ToInt32((string)htCachedMetaData["TotalPermissionObjects"]);
                    for (int i = 1; i <= num; i++)
                    {
                        string name = "";
                        name = string.Format("PermissionObject_{0}_Mask", i);
                        // A missing mask also converts to 0 and still passes the check below. Only
                        // a negative mask, such as -1, skips the entry.
                        int permission = Convert.ToInt32((string)htCachedMetaData[name]);
                        if (permission >= 0)
                        {
                            name = string.Format("PermissionObject_{0}_MemberIsUser", i);
                            str = (string)htCachedMetaData[name];
                            SPMember writable = null;
                            // When MemberIsUser is "False", the entry is a role looked up by
                            // RoleName. Any other value, including a missing key, takes the user
                            // branch and looks up UserLogin.
                            if (str == "False")
                            {
                                name = string.Format("PermissionObject_{0}_RoleName", i);
                                str = (string)htCachedMetaData[name];
                                // Guest entries are skipped before the lookup, so this loop never
                                // grants rights to a role named Guest.
                                if (str == "Guest")
                                {
                                    continue;
                                }
                                try
                                {
                                    // If the role lookup in the parent web throws, only this entry
                                    // is skipped and the loop moves on to the next number.
                                    writable = list.ParentWeb.Roles[str];
                                }
                                catch
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                name = string.Format("PermissionObject_{0}_UserLogin", i);
                                str = (string)htCachedMetaData[name];
                                try
                                {
                                    // A user login that the parent web cannot resolve is skipped
                                    // the same way, without touching errExceptionMsg.
                                    writable = list.ParentWeb.Users[str];
                                }
                                catch
                                {
                                    continue;
                                }
                            }
                            try
                            {
                                // The cached mask is cast straight to SPRights, so its bits are
                                // read as that enumeration's flags. An Add that throws is ignored
                                // and the next entry is processed.
                                list.Permissions.Add(writable, (SPRights)permission);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
                // These three calls run before Update, so any change they make to the list object
                // is included in that commit. The first two take the list by ref.
                this.RestoreAnonymousProperties(ref list, ref htCachedMetaData);
                this.UpdateListAdvancedProperties(ref errExceptionMsg, ref list, htCachedMetaData);
                this.UpdateAudienceTargetingSetting(ref list, htCachedMetaData);
                try
                {
                    // A failed Update is recorded in errExceptionMsg but does not stop the method,
                    // so the later steps still run and the method can still return 0.
                    list.Update();
                }
                catch (Exception exception)
                {
                    errExceptionMsg = exception.ToString();
                }
                try
                {
                    // AddListMetaData runs after the commit and receives 4 as its fourth argument
                    // here. A failure is appended to errExceptionMsg, which keeps any message left
                    // by Update.
                    this.AddListMetaData(ref errExceptionMsg, list, htCachedMetaData, 4, workflowAssociation);
                }
                catch (Exception exception2)
                {
                    errExceptionMsg = errExceptionMsg + exception2.ToString();
                }
                // These last two calls sit outside the inner try blocks. An exception from either
                // one reaches the outer catch, replaces errExceptionMsg and returns -1.
                this.RestoreRequestAccessOption(ref errExceptionMsg, list, htCachedMetaData);
                this.RestoreListAdvancedSettings(ref errExceptionMsg, list, htCachedMetaData);
            }
            catch (Exception exception3)
            {
                errExceptionMsg = exception3.ToString();
                // An Update that completed before the exception is not undone, so a -1 result can
                // leave part of the settings already saved.
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Hook for switching versioning. Here it does nothing and returns 0, which the caller
        /// ignores, so in this class a cached EnableVersioning of "True" has no effect on a general
        /// list unless a subclass overrides this method.
        /// </summary>
        protected virtual int SetListVersioning(SPList list, bool bEnable)
        {
            return 0;
        }

        /// <summary>
        /// Applies cached settings to a picture library and returns 0, or -1 with only the
        /// exception's Message in errExceptionMsg. Besides the common keys, it restores Title, sets
        /// EnableVersioning directly, and applies the ThumbnailSize, WebImageHeight and
        /// WebImageWidth values. AddListMetaData receives 1 as its fourth argument.
        /// </summary>
        protected int addPictureLibraryMetaData(ref string errExceptionMsg, SPPictureLibrary pictureLibrary, Hashtable htCachedMetaData, string workflowAssociation)
        {
            try
            {
                string str = " ";
                str = (string)htCachedMetaData["Title"];
                // Title is restored by the three library methods, but addOtherListMetaData does
                // not read it.
                if (str != null)
                {
                    pictureLibrary.Title = str;
                }
                str = (string)htCachedMetaData["Direction"];
                if (str != null)
                {
                    pictureLibrary.Direction = str;
                }
                str = (string)htCachedMetaData["ReadSecurity"];
                if (str != null)
                {
                    pictureLibrary.ReadSecurity = Convert.ToInt32(str);
                }
                str = (string)htCachedMetaData["WriteSecurity"];
                if (str != null)
                {
                    pictureLibrary.WriteSecurity = Convert.ToInt32(str);
                }
                str = (string)htCachedMetaData["AllowMultiResponses"];
                if (str != null)
                {
                    if (str == "False")
                    {
                        pictureLibrary.AllowMultiResponses = false;
                    }
                    else
                    {
                        pictureLibrary.AllowMultiResponses = true;
                    }
                }
                str = (string)htCachedMetaData["EnableModeration"];
                if (str != null)
                {
                    if (str == "False")
                    {
                        pictureLibrary.EnableModeration = false;
                    }
                    else
                    {
                        pictureLibrary.EnableModeration = true;
                    }
                }
                str = (string)htCachedMetaData["EnableVersioning"];
                if (str != null)
                {
                    if (str == "False")
                    {
                        pictureLibrary.EnableVersioning = false;
                    }
                    else
                    {
                        pictureLibrary.EnableVersioning = true;
                    }
                }
                // A ref argument must have exactly the parameter's type, so the picture library is
                // first held in an SPDocumentLibrary variable. Both variables start out referring
                // to the same object.
                SPDocumentLibrary documentLibrary = pictureLibrary;
                this.UpdateMinorVersionSetting(ref htCachedMetaData, ref documentLibrary);
                str = (string)htCachedMetaData["Hidden"];
                if (str != null)
                {
                    if (str == "False")
                    {
                        pictureLibrary.Hidden = false;
                    }
                    else
                    {
                        pictureLibrary.Hidden = true;
                    }
                }
                str = (string)htCachedMetaData["MultipleDataList"];
                if (str != null)
                {
                    if (str == "False")
                    {
                        pictureLibrary.MultipleDataList = false;
                    }
                    else
                    {
                        pictureLibrary.MultipleDataList = true;
                    }
                }
                str = (string)htCachedMetaData["ShowUser"];
                if (str != null)
                {
                    if (str == "False")
                    {
                        pictureLibrary.ShowUser = false;
                    }
                    else
                    {
                        pictureLibrary.ShowUser = true;
                    }
                }
                // The three size values go through Convert.ToInt32 with no range check here.
                // Non-numeric text ends the method with -1 before the permissions are touched.
                str = (string)htCachedMetaData["ThumbnailSize"];
                if (str != null)
                {
                    pictureLibrary.ThumbnailSize = Convert.ToInt32(str);
                }
                str = (string)htCachedMetaData["WebImageHeight"];
                if (str != null)
                {
                    pictureLibrary.WebImageHeight = Convert.ToInt32(str);
                }
                str = (string)htCachedMetaData["WebImageWidth"];
                if (str != null)
                {
                    pictureLibrary.WebImageWidth = Convert.ToInt32(str);
                }
                str = (string)htCachedMetaData["OnQuickLaunch"];
                if (str != null)
                {
                    if (str == "False")
                    {
                        pictureLibrary.OnQuickLaunch = false;
                    }
                    else
                    {
                        pictureLibrary.OnQuickLaunch = true;
                    }
                }
                // This is the same permission choice as in addOtherListMetaData. RestorePrivileges
                // is used for version 3 with m_listPermissions loaded; otherwise the numbered
                // entries from 1 to TotalPermissionObjects are replayed.
                if ((this.GetSPVersion() == 3) && (this.m_listPermissions != null))
                {
                    if ((htCachedMetaData["HasUniqueRoleAssignments"] != null) &&
                        ((string)htCachedMetaData["HasUniqueRoleAssignments"] == "True"))
                    {
                        this.RestorePrivileges(pictureLibrary, this.m_listPermissions);
                    }
                }
                else
                {
                    int num = Convert.ToInt32((string)htCachedMetaData["TotalPermissionObjects"]);
                    for (int i = 1; i <= num; i++)
                    {
                        string name = "";
                        name = string.Format("PermissionObject_{0}_Mask", i);
                        // A missing mask converts to 0 and is applied, while a negative mask skips
                        // the entry.
                        int permission = Convert.ToInt32((string)htCachedMetaData[name]);
                        if (permission >= 0)
                        {
                            name = string.Format("PermissionObject_{0}_MemberIsUser", i);
                            str = (string)htCachedMetaData[name];
                            SPMember writable = null;
                            // Guest role entries are skipped, and so is any member whose lookup
                            // throws. A failed Add is ignored without any record in
                            // errExceptionMsg.
                            if (str == "False")
                            {
                                name = string.Format("PermissionObject_{0}_RoleName", i);
                                str = (string)htCachedMetaData[name];
                                if (str == "Guest")
                                {
                                    continue;
                                }
                                try
                                {
                                    writable = pictureLibrary.ParentWeb.Roles[str];
                                }
                                catch
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                name = string.Format("PermissionObject_{0}_UserLogin", i);
                                str = (string)htCachedMetaData[name];
                                try
                                {
                                    writable = pictureLibrary.ParentWeb.Users[str];
                                }
                                catch
                                {
                                    continue;
                                }
                            }
                            try
                            {
                                pictureLibrary.Permissions.Add(writable, (SPRights)permission);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
                // RestoreAnonymousProperties takes its argument by ref, so it needs an SPList
                // variable. Update then commits every setting gathered so far in one call.
                SPList list = pictureLibrary;
                this.RestoreAnonymousProperties(ref list, ref htCachedMetaData);
                ((SPList)pictureLibrary).Update();
                // From here on the steps act on the saved library. Here request-access settings
                // are restored before AddListMetaData, the reverse of the order in
                // addOtherListMetaData.
                SPList list2 = pictureLibrary;
                this.RestoreRequestAccessOption(ref errExceptionMsg, list2, htCachedMetaData);
                try
                {
                    // Any failure from AddListMetaData is discarded and errExceptionMsg is left
                    // unchanged, so the method can return 0 even when this step did not complete.
                    this.AddListMetaData(ref errExceptionMsg, list2, htCachedMetaData, 1, workflowAssociation);
                }
                catch
                {
                }
                this.RestoreListAdvancedSettings(ref errExceptionMsg, list, htCachedMetaData);
            }
            catch (Exception exception)
            {
                // Only the message text is kept, not the full exception string that
                // addOtherListMetaData records.
                errExceptionMsg = exception.Message;
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Hook for extra document library settings. It is empty here, and
        /// addDocumentLibraryMetaData calls it just before Update, so an override's changes to the
        /// library object are saved in that commit.
        /// </summary>
        protected virtual void UpdateDocLibAdvancedProperties(ref string errExceptionMsg, ref SPDocumentLibrary documentLibrary, Hashtable htCachedMetaData)
        {
        }

        /// <summary>
        /// Hook for minor-version settings, empty here. The library methods call it right after
        /// EnableVersioning has been applied, so an override sees the restored versioning flag on
        /// the object.
        /// </summary>
        protected virtual void UpdateMinorVersionSetting(ref Hashtable htCachedMetaData, ref SPDocumentLibrary documentLibrary)
        {
        }

        /// <summary>
        /// Hook for further list settings, empty here. addDocumentLibraryMetaData calls it only
        /// after Update, so changes an override makes to the list object are not part of that
        /// Update call.
        /// </summary>
        protected virtual void UpdateRMSProperties(ref string errExceptionMsg, ref SPList list, Hashtable htCachedMetaData)
        {
        }

        /// <summary>
        /// Applies cached settings to a document library and returns 0, or -1 with the exception's
        /// Message. Beyond the common keys, it restores the event sink values, EmailInsertsFolder,
        /// IsCatalog and, on version 3, forced check-out. It calls UpdateMinorVersionSetting,
        /// UpdateDocLibAdvancedProperties and UpdateRMSProperties at fixed points.
        /// </summary>
        protected int addDocumentLibraryMetaData(ref string errExceptionMsg, SPDocumentLibrary documentLibrary, Hashtable htCachedMetaData, string workflowAssociation)
        {
            try
            {
                string str = " ";
                str = (string)htCachedMetaData["Title"];
                if (str != null)
                {
                    documentLibrary.Title = str;
                }
                str = (string)htCachedMetaData["Direction"];
                if (str != null)
                {
                    documentLibrary.Direction = str;
                }
                str = (string)htCachedMetaData["ReadSecurity"];
                if (str != null)
                {
                    documentLibrary.ReadSecurity = Convert.ToInt32(str);
                }
                str = (string)htCachedMetaData["WriteSecurity"];
                if (str != null)
                {
                    documentLibrary.WriteSecurity = Convert.ToInt32(str);
                }
                // The three event sink keys share one try block. If setting the assembly throws,
                // the class and data are skipped too, and the error is dropped without reaching
                // errExceptionMsg.
                try
                {
                    str = (string)htCachedMetaData["EventSinkAssembly"];
                    if (str != null)
                    {
                        documentLibrary.EventSinkAssembly = str;
                    }
                    str = (string)htCachedMetaData["EventSinkClass"];
                    if (str != null)
                    {
                        documentLibrary.EventSinkClass = str;
                    }
                    str = (string)htCachedMetaData["EventSinkData"];
                    if (str != null)
                    {
                        documentLibrary.EventSinkData = str;
                    }
                }
                catch
                {
                }
                str = (string)htCachedMetaData["AllowMultiResponses"];
                if (str != null)
                {
                    if (str == "False")
                    {
                        documentLibrary.AllowMultiResponses = false;
                    }
                    else
                    {
                        documentLibrary.AllowMultiResponses = true;
                    }
                }
                str = (string)htCachedMetaData["EnableModeration"];
                if (str != null)
                {
                    if (str == "False")
                    {
                        documentLibrary.EnableModeration = false;
                    }
                    else
                    {
                        documentLibrary.EnableModeration = true;
                    }
                }
                str = (string)htCachedMetaData["EnableVersioning"];
                if (str != null)
                {
                    if (str == "False")
                    {
                        documentLibrary.EnableVersioning = false;
                    }
                    else
                    {
                        documentLibrary.EnableVersioning = true;
                    }
                }
                this.UpdateMinorVersionSetting(ref htCachedMetaData, ref documentLibrary);
                str = (string)htCachedMetaData["Hidden"];
                if (str != null)
                {
                    if (str == "False")
                    {
                        documentLibrary.Hidden = false;
                    }
                    else
                    {
                        documentLibrary.Hidden = true;
                    }
                }
                str = (string)htCachedMetaData["MultipleDataList"];
                if (str != null)
                {
                    if (str == "False")
                    {
                        documentLibrary.MultipleDataList = false;
                    }
                    else
                    {
                        documentLibrary.MultipleDataList = true;
                    }
                }
                str = (string)htCachedMetaData["ShowUser"];
                if (str != null)
                {
                    if (str == "False")
                    {
                        documentLibrary.ShowUser = false;
                    }
                    else
                    {
                        documentLibrary.ShowUser = true;
                    }
                }
                str = (string)htCachedMetaData["EmailInsertsFolder"];
                if (str != null)
                {
                    documentLibrary.EmailInsertsFolder = str;
                }
                str = (string)htCachedMetaData["IsCatalog"];
                if (str != null)
                {
                    if (str == "False")
                    {
                        documentLibrary.IsCatalog = false;
                    }
                    else
                    {
                        documentLibrary.IsCatalog = true;
                    }
                }
                str = (string)htCachedMetaData["OnQuickLaunch"];
                if (str != null)
                {
                    if (str == "False")
                    {
                        documentLibrary.OnQuickLaunch = false;
                    }
                    else
                    {
                        documentLibrary.OnQuickLaunch = true;
                    }
                }
                if ((this.GetSPVersion() == 3) && (this.m_listPermissions != null))
                {
                    if ((htCachedMetaData["HasUniqueRoleAssignments"] != null) &&
                        ((string)htCachedMetaData["HasUniqueRoleAssignments"] == "True"))
                    {
                        this.RestorePrivileges(documentLibrary, this.m_listPermissions);
                    }
                }
                else
                {
                    // With no TotalPermissionObjects key the count is 0 and no entries are
                    // replayed. With a count of 3, the PermissionObject_1_ through
                    // PermissionObject_3_ keys are read in that order.
                    int num = Convert.ToInt32((string)htCachedMetaData["TotalPermissionObjects"]);
                    for (int i = 1; i <= num; i++)
                    {
                        string name = "";
                        name = string.Format("PermissionObject_{0}_Mask", i);
                        int permission = Convert.ToInt32((string)htCachedMetaData[name]);
                        if (permission >= 0)
                        {
                            name = string.Format("PermissionObject_{0}_MemberIsUser", i);
                            str = (string)htCachedMetaData[name];
                            SPMember writable = null;
                            if (str == "False")
                            {
                                name = string.Format("PermissionObject_{0}_RoleName", i);
                                str = (string)htCachedMetaData[name];
                                if (str == "Guest")
                                {
                                    continue;
                                }
                                try
                                {
                                    writable = documentLibrary.ParentWeb.Roles[str];
                                }
                                catch
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                name = string.Format("PermissionObject_{0}_UserLogin", i);
                                str = (string)htCachedMetaData[name];
                                try
                                {
                                    writable = documentLibrary.ParentWeb.Users[str];
                                }
                                catch
                                {
                                    continue;
                                }
                            }
                            try
                            {
                                documentLibrary.Permissions.Add(writable, (SPRights)permission);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
                // The ref hooks need variables of their exact parameter types: list for
                // RestoreAnonymousProperties, and documentLibrary itself for
                // UpdateDocLibAdvancedProperties. Both run before the following Update, so that
                // call saves their changes to the object.
                SPList list = documentLibrary;
                this.RestoreAnonymousProperties(ref list, ref htCachedMetaData);
                UpdateDocLibAdvancedProperties(ref errExceptionMsg, ref documentLibrary, htCachedMetaData);
                ((SPList)documentLibrary).Update();
                // Everything from here on runs after the commit. Audience targeting and
                // UpdateRMSProperties use list2, which starts as the same library, and
                // AddListMetaData receives 0 as its fourth argument.
                SPList list2 = documentLibrary;
                this.RestoreRequestAccessOption(ref errExceptionMsg, list2, htCachedMetaData);
                this.UpdateAudienceTargetingSetting(ref list2, htCachedMetaData);
                this.UpdateRMSProperties(ref errExceptionMsg, ref list2, htCachedMetaData);
                try
                {
                    this.AddListMetaData(ref errExceptionMsg, list2, htCachedMetaData, 0, workflowAssociation);
                }
                catch (Exception exception)
                {
                    // The message is appended rather than assigned, so text left by an earlier
                    // step in this method is kept.
                    errExceptionMsg = errExceptionMsg + exception.ToString();
                }
                this.RestoreListAdvancedSettings(ref errExceptionMsg, list, htCachedMetaData);
                // Forced check-out is restored last, and only on version 3 when the cached value
                // is exactly "True". Any other value, or a missing key, leaves the library
                // unchanged.
                if (this.GetSPVersion() == 3)
                {
                    str = (string)htCachedMetaData["ForceCheckout"];
                    if ((str != null) && (str == "True"))
                    {
                        this.RestoreDocLibForceCheckout(ref list2);
                    }
                }
            }
            catch (Exception exception2)
            {
                errExceptionMsg = exception2.Message;
                return -1;
            }
            return 0;
        }
        /// <summary>
        /// Applies cached settings to an XML form library passed as SPList, returning 0 or -1 with
        /// the exception's Message. The object must be an SPDocumentLibrary: the EmailInsertsFolder
        /// cast is guarded, but the later cast for UpdateMinorVersionSetting is not.
        /// </summary>
        protected int addXMLFormLibraryMetaData(ref string errExceptionMsg, SPList xmlFormLibrary, Hashtable htCachedMetaData, string workflowAssociation)
        {
            try
            {
                string str = " ";
                str = (string)htCachedMetaData["Title"];
                if (str != null)
                {
                    xmlFormLibrary.Title = str;
                }
                str = (string)htCachedMetaData["Direction"];
                if (str != null)
                {
                    xmlFormLibrary.Direction = str;
                }
                str = (string)htCachedMetaData["ReadSecurity"];
                if (str != null)
                {
                    xmlFormLibrary.ReadSecurity = Convert.ToInt32(str);
                }
                str = (string)htCachedMetaData["WriteSecurity"];
                if (str != null)
                {
                    xmlFormLibrary.WriteSecurity = Convert.ToInt32(str);
                }
                // As in the document library method, one failing event sink setter skips the ones
                // after it, and the error is not recorded.
                try
                {
                    str = (string)htCachedMetaData["EventSinkAssembly"];
                    if (str != null)
                    {
                        xmlFormLibrary.EventSinkAssembly = str;
                    }
                    str = (string)htCachedMetaData["EventSinkClass"];
                    if (str != null)
                    {
                        xmlFormLibrary.EventSinkClass = str;
                    }
                    str = (string)htCachedMetaData["EventSinkData"];
                    if (str != null)
                    {
                        xmlFormLibrary.EventSinkData = str;
                    }
                }
                catch
                {
                }
                try
                {
                    // A failed cast or setter here only skips EmailInsertsFolder, because the
                    // catch discards the error.
                    SPDocumentLibrary assembly = (SPDocumentLibrary)xmlFormLibrary;
                    str = (string)htCachedMetaData["EmailInsertsFolder"];
                    if (str != null)
                    {
                        assembly.EmailInsertsFolder = str;
                    }
                }
                catch
                {
                }
                str = (string)htCachedMetaData["AllowMultiResponses"];
                if (str != null)
                {
                    if (str == "False")
                    {
                        xmlFormLibrary.AllowMultiResponses = false;
                    }
                    else
                    {
                        xmlFormLibrary.AllowMultiResponses = true;
                    }
                }
                str = (string)htCachedMetaData["EnableModeration"];
                if (str != null)
                {
                    if (str == "False")
                    {
                        xmlFormLibrary.EnableModeration = false;
                    }
                    else
                    {
                        xmlFormLibrary.EnableModeration = true;
                    }
                }
                str = (string)htCachedMetaData["EnableVersioning"];
                if (str != null)
                {
                    if (str == "False")
                    {
                        xmlFormLibrary.EnableVersioning = false;
                    }
                    else
                    {
                        xmlFormLibrary.EnableVersioning = true;
                    }
                }
                // This cast is outside any inner try. An object that is not a document library
                // throws InvalidCastException, and the method returns -1 before Hidden and the
                // later keys are applied.
                SPDocumentLibrary documentLibrary = (SPDocumentLibrary)xmlFormLibrary;
                this.UpdateMinorVersionSetting(ref htCachedMetaData, ref documentLibrary);
                str = (string)htCachedMetaData["Hidden"];
                if (str != null)
                {
                    if (str == "False")
                    {
                        xmlFormLibrary.Hidden = false;
                    }
                    else
                    {
                        xmlFormLibrary.Hidden = true;
                    }
                }
                str = (string)htCachedMetaData["MultipleDataList"];
                if (str != null)
                {
                    if (str == "False")
                    {
                        xmlFormLibrary.MultipleDataList = false;
                    }
                    else
                    {
                        xmlFormLibrary.MultipleDataList = true;
                    }
                }
                str = (string)htCachedMetaData["ShowUser"];
                if (str != null)
                {
                    if (str == "False")
                    {
                        xmlFormLibrary.ShowUser = false;
                    }
                    else
                    {
                        xmlFormLibrary.ShowUser = true;
                    }
                }
                str = (string)htCachedMetaData["OnQuickLaunch"];
                if (str != null)
                {
                    if (str == "False")
                    {
                        xmlFormLibrary.OnQuickLaunch = false;
                    }
                    else
                    {
                        xmlFormLibrary.OnQuickLaunch = true;
                    }
                }
                if ((this.GetSPVersion() == 3) && (this.m_listPermissions != null))
                {
                    if ((htCachedMetaData["HasUniqueRoleAssignments"] != null) &&
                        ((string)htCachedMetaData["HasUniqueRoleAssignments"] == "True"))
                    {
                        this.RestorePrivileges(xmlFormLibrary, this.m_listPermissions);
                    }
                }
                else
                {
                    int num = Convert.ToInt32((string)htCachedMetaData["TotalPermissionObjects"]);
                    for (int i = 1; i <= num; i++)
                    {
                        string name = "";
                        name = string.Format("PermissionObject_{0}_Mask", i);
                        int permission = Convert.ToInt32((string)htCachedMetaData[name]);
                        if (permission >= 0)
                        {
                            name = string.Format("PermissionObject_{0}_MemberIsUser", i);
                            str = (string)htCachedMetaData[name];
                            SPMember writable = null;
                            if (str == "False")
                            {
                                name = string.Format("PermissionObject_{0}_RoleName", i);
                                str = (string)htCachedMetaData[name];
                                if (str == "Guest")
                                {
                                    continue;
                                }
                                try
                                {
                                    writable = xmlFormLibrary.ParentWeb.Roles[str];
                                }
                                catch
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                name = string.Format("PermissionObject_{0}_UserLogin", i);
                                str = (string)htCachedMetaData[name];
                                try
                                {
                                    writable = xmlFormLibrary.ParentWeb.Users[str];
                                }
                                catch
                                {
                                    continue;
                                }
                            }
                            try
                            {
                                xmlFormLibrary.Permissions.Add(writable, (SPRights)permission);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
                // The settings are committed right after the anonymous-access restore, and the
                // steps that follow work on the saved library through list2.
                SPList list = xmlFormLibrary;
                this.RestoreAnonymousProperties(ref list, ref htCachedMetaData);
                xmlFormLibrary.Update();
                SPList list2 = xmlFormLibrary;
                this.RestoreRequestAccessOption(ref errExceptionMsg, list2, htCachedMetaData);
                try
                {
                    // AddListMetaData receives 0 here, the same value used for document libraries.
                    // Its exceptions are caught and leave errExceptionMsg as it was.
                    this.AddListMetaData(ref errExceptionMsg, list2, htCachedMetaData, 0, workflowAssociation);
                }
                catch (Exception exception)
                {
                    exception.ToString();
                }
                this.RestoreListAdvancedSettings(ref errExceptionMsg, list, htCachedMetaData);
            }
            catch (Exception exception2)
            {
                errExceptionMsg = exception2.Message;
                return -1;
            }
            return 0;
        }
        /// <summary>
        /// Convenience overload that forwards to the six-argument createList, passing an empty
        /// string as the last argument. Because it is virtual, a subclass can change that default.
        /// </summary>
        protected virtual int createList(ref string errExceptionMsg, SPWeb srcWeb, string docLibName, Hashtable htCachedMetaData, int type)
        {
            string str = "";
            return this.createList(ref errExceptionMsg, srcWeb, docLibName, htCachedMetaData, type, str);
        }
    }
}
