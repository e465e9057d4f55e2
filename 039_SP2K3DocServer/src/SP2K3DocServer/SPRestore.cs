/*
 * Restores backed-up SharePoint content into the list held in m_otherList. Each file or list item
 * is rebuilt from a Hashtable of cached metadata whose per-field entries use keys such as
 * "Field_{n}_Title", "Field_{n}_InternalName", "Field_{n}_Value" and type keys, with "TotalFields"
 * giving the field count. The two addCatalogListItemMetaData overloads upload file bytes and then
 * copy the writable column values onto the file's item. addOtherListItemMetaData gets a list item
 * through the overridable existence hooks, sets its title, fields and attachments read from the
 * backup file, and saves it. addDocumentMetaData packs document properties into a FrontPage RPC
 * metadata string and sends it through FPSEPublish; every add method reports failure as -1 with
 * text in errExceptionMsg.
 */
using System;
using System.IO;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Reflection;

using SPDocInterface;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;

using ManagedLogging;
using System.Web.Configuration;
using SPSQLConnection;

using FPSEHandler;

using SP2K3DocServer.XMLUtil;

namespace SP2K3DocServer {
  // SPRestore class on SharePoint database for backup/restore functionality
  // Inherited from ISPRestore interface
  public partial class SPRestore: ISPRestore {

    /// <summary>
    /// Uploads one file into strFolder, or into the list root when strFolder is empty, then copies
    /// its cached column values onto the file's list item. Returns 0 when written, 1 when an
    /// existing file is left alone (m_bSkipIfExist set, or an offline backup with no bytes), and -1
    /// with errExceptionMsg set on any failure.
    /// </summary>
    protected int addCatalogListItemMetaData(ref string errExceptionMsg, Hashtable htCachedMetaData, byte[] fileData, string strFolder, string sFileName)
    {
      try
      {
       // The default of 2 stays only when Convert throws on a non-numeric value; a missing
       // "SPVersion" key converts null to 0, which, like 2, takes the colon path below.
       int iSPVersion = 2;
       try
        {
            iSPVersion = Convert.ToInt32((string)htCachedMetaData["SPVersion"]);
        }
        catch(Exception)
        {
        }

        string strFileName = "";
        if (iSPVersion == 3)
        {
          // Version 3 names are split on the first character of m_asciiSepFileNameVersionString,
          // and the part before it is the file name; Split always returns at least one part, so a
          // name without that character is used whole.
          char[] split = { m_asciiSepFileNameVersionString[0] };
          string[] fileNameParts = sFileName.Split(split);
          if (fileNameParts.Length > 0)
            strFileName = fileNameParts[0];
        }
        else
        {
          // Older names carry a trailing ":id"; everything before the last colon is the name, e.g.
          // "a:b.doc:17" gives "a:b.doc". A name with no colon fails with -1.
          int nSepater = sFileName.LastIndexOf(":");

          if (nSepater > -1)
          {
            try
            {
              strFileName = sFileName.Substring(0, nSepater);
            }
            catch (Exception)
            {
              errExceptionMsg = "Error parsing '" + sFileName + "' to get the Name.";
              return -1;
            }
          }
          else
          {
            errExceptionMsg = "Cannot find ID in '" + sFileName + "'";
            return -1;
          }
        }

        // The lookup URL joins the list root URL, the optional folder and the name, e.g. root
        // "Docs", folder "Q1" and "a.doc" give "Docs/Q1/a.doc".
        string strFileURL = "";

        if (strFolder != "")
          strFileURL = m_otherList.RootFolder.Url + "/" + strFolder + "/" + strFileName;
        else
          strFileURL = m_otherList.RootFolder.Url + "/" + strFileName;

        bool bAlreadyExist = false;
        SPFile repFile = null;
        SPFolder repFolder = null;
        bool bCheckedOut = false;

        // Any exception thrown while looking up the file ends in the catch below, which treats the
        // file as new so that it is added rather than overwritten.
        try
        {
          if (strFolder != "")
          {
            try
            {
              // A folder that cannot be resolved ends the restore with the full exception text; it
              // does not fall back to the root folder.
              repFolder = m_otherList.ParentWeb.GetFolder(
                  m_otherList.RootFolder.Url + "/" + strFolder);
            }
            catch (Exception exp)
            {
              errExceptionMsg = exp.ToString();
              return -1;
            }

            repFile = repFolder.Files[strFileURL];
          }
          else
            repFile = m_otherList.RootFolder.Files[strFileURL];

          if (repFile.Exists)
          {
            bAlreadyExist = true;
            if (m_bSkipIfExist)
            {
              return 1;
            }
            
            try
            {
              // With overwrite on, saving an offline backup that stored no bytes would replace the
              // existing content with an empty file, so the file is kept as it is and reported as
              // skipped.
              if (fileData.Length == 0 && (string)htCachedMetaData["OfflineBackup"] == "true")
              {

                string strWarning = "Overwrite is enabled but this is restore of offline backup data and file data size is 0. Hence skipping..";

                EvEventLogger.Instance.DebugLvl(2,
                EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name),
                strWarning);

                return 1;
              }
            }
            catch (Exception e)
            {
              // An exception from this check is dropped and the overwrite goes ahead.
              string strException = e.ToString();
            }

          }
          else
          {
            bAlreadyExist = false;
          }
        }
        catch
        {
          bAlreadyExist = false;
        }

        if (bAlreadyExist)
        {
          // If the first SaveBinary throws, the file is checked out and written again, and
          // bCheckedOut makes sure it is checked back in after the item update. A failure on the
          // retry reaches the outer catch and returns -1.
          try
          {
            repFile.SaveBinary(fileData);
          }
          catch
          {
            repFile.CheckOut();
            bCheckedOut = true;
            repFile.SaveBinary(fileData);
          }
        }
        else
        {
          // repFolder is set only when strFolder is not empty, which matches this branch, so new
          // files land in the resolved folder or in the root folder.
          if (strFolder != "")
            repFile = repFolder.Files.Add(strFileName, fileData);
          else  
           repFile = m_otherList.RootFolder.Files.Add(strFileName, fileData);
        }

        // A null item returns -1 after the bytes have already been written, so the file stays in
        // the library without its restored columns.
        SPListItem lItem = repFile.Item;
        if (lItem == null)
        {
          errExceptionMsg = string.Format("Error: Found more than one items in the list with file '{0}'.", strFileName);
          return -1;
        }

        // A missing "TotalFields" converts to 0 and no columns are copied. Each index n reads its
        // own keys and skips the field when any needed key is missing, so gaps in the numbering
        // are harmless.
        int nFields = Convert.ToInt32((string)htCachedMetaData["TotalFields"]);
        for (int iField = 0; iField < nFields; iField++)
        {
          string fieldReadOnly = "";
          fieldReadOnly = String.Format("Field_{0}_ReadOnlyField", iField);
          
          string fieldReadOnlyValue = (string)htCachedMetaData[fieldReadOnly];
          //if we cannot find the ReadOnlyField in meta data or the value indicates it is True,
          //we will skip this column, add item should fail if we try to write these readonly fields.
          if (fieldReadOnlyValue == null || fieldReadOnlyValue == "True")
            continue;

          string fieldTitle = "";
          fieldTitle = string.Format("Field_{0}_Title", iField);
          string sFieldTitle = (string)htCachedMetaData[fieldTitle];
          if (sFieldTitle == null)
            continue;

          string fieldName = "";
          fieldName = string.Format("Field_{0}_InternalName", iField);
          string sFieldName = (string)htCachedMetaData[fieldName];
          if (sFieldName == null)
            continue;
          if (sFieldName == "FileLeafRef")
            continue; // we can't change the name of the item with 'Name' field ('Name' field refers to a file in doc library)

          string fieldValue = "";
          fieldValue = string.Format("Field_{0}_Value", iField);
          string fieldVal = (string)htCachedMetaData[fieldValue];
          if (fieldVal == null)
             continue;
          // "N/A" and "***" mark values with nothing to restore; any other value is HTML-decoded
          // and written by title, internal name and type through addListItemField.
          if (fieldVal == "N/A" || fieldVal == "***")
             continue;
          fieldVal = SPEncode.HtmlDecode(fieldVal);

          // get each field's type
          string fieldType = "";
          fieldType = string.Format("Field_{0}_TypeAsString", iField);
          string sFieldType = (string)htCachedMetaData[fieldType];
          if (sFieldType == null)
            continue;

          addListItemField(lItem, sFieldTitle, sFieldName, fieldVal, sFieldType);
        }
        // m_listItem is set before Update, so it refers to this item even if Update throws.
        m_listItem = lItem;
        lItem.Update();
        // Check-in runs only after a successful Update, and only when the check-out retry path was
        // taken.
        if (bCheckedOut)
          repFile.CheckIn("");
      }
      catch (Exception ex)
      {
        // The full exception text, including the stack trace, is returned to the caller.
        errExceptionMsg = ex.ToString();
        return -1;
      }

       return 0;
    }
    //
    //
    protected int addCatalogListItemMetaData(ref string errExceptionMsg, Hashtable htCachedMetaData,
      byte[] fileData, string sFileName)
    {
      // Same upload as the folder overload, but always into the list root and without the
      // check-out retry. The item is fetched again by ID through a query before its fields are
      // written. Return codes match: 0 written, 1 skipped, -1 failed.
      try
      {
        int iSPVersion = 2;
        try
        {
            iSPVersion = Convert.ToInt32((string)htCachedMetaData["SPVersion"]);
        }
        catch(Exception)
        {
        }

        string strFileName = "";
        if (iSPVersion == 3)
        {
          char[] split = { m_asciiSepFileNameVersionString[0] };
          string[] fileNameParts = sFileName.Split(split);
          if (fileNameParts.Length > 0)
            strFileName = fileNameParts[0];
        }
        else
        {
          int nSepater = sFileName.LastIndexOf(":");

          if (nSepater > -1)
          {
            try
            {
              strFileName = sFileName.Substring(0, nSepater);
            }
            catch (Exception)
            {
              errExceptionMsg = "Error parsing '" + sFileName + "' to get the Name.";
              return -1;
            }
          }
          else
          {
            errExceptionMsg = "Cannot find ID in '" + sFileName + "'";
            return -1;
          }
        }

        // The URL has no folder part, e.g. root "Docs" and "a.doc" give "Docs/a.doc".
        string strFileURL = m_otherList.RootFolder.Url + "/" + strFileName;

        bool bAlreadyExist = false;
        SPFile repFile = null;

        try
        {
          repFile = m_otherList.RootFolder.Files[strFileURL];
          if (repFile.Exists)
          {
            bAlreadyExist = true;
            if (m_bSkipIfExist)
            {
              return 1;
            }
            
            try
            {
              if (fileData.Length == 0 && (string)htCachedMetaData["OfflineBackup"] == "true")
              {

                string strWarning = "Overwrite is enabled but this is restore of offline backup data and file data size is 0. Hence skipping..";

                EvEventLogger.Instance.DebugLvl(2,
                EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name),
                strWarning);

                return 1;
              }
            }
            catch (Exception e)
            {
              string strException = e.ToString();
            }
          }
          else
          {
            bAlreadyExist = false;
          }
        }
        catch
        {
          bAlreadyExist = false;
        }

        if (bAlreadyExist)
        {
          // A SaveBinary failure here goes straight to the outer catch and returns -1.
          repFile.SaveBinary(fileData);
        }
        else
        {
          repFile = m_otherList.RootFolder.Files.Add(strFileName, fileData);
        }

        // reload the item
        SPQuery spQuery = new SPQuery();
        // Builds a CAML filter on the Counter ID of the saved file's item, e.g. ID 42 gives <Value
        // Type='Counter'>42</Value>. The row returned by m_otherList.GetItems is then used instead
        // of repFile.Item.
        string spQueryString = string.Format("<Where><Eq><FieldRef Name='ID'/><Value Type='Counter'>{0}</Value></Eq></Where>",
                                                repFile.Item.ID);
        spQuery.Query = spQueryString;
        SPListItemCollection lItems = m_otherList.GetItems(spQuery);
        SPListItem spItem;
        // An empty result returns -1; otherwise the first row is used.
        if (lItems.Count > 0)
        {
          spItem = lItems[0];
        }
        else
        {
          errExceptionMsg = string.Format("Error: Found more than one items in the list with file '{0}'.", strFileName);
          return -1;
        }

        // Fields are filtered exactly as in the folder overload: read-only, nameless, FileLeafRef
        // and "N/A"/"***" values are skipped, and the rest are decoded and written.
        int nFields = Convert.ToInt32((string)htCachedMetaData["TotalFields"]);
        for (int iField = 0; iField < nFields; iField++)
        {
          string fieldReadOnly = "";
          fieldReadOnly = String.Format("Field_{0}_ReadOnlyField", iField);
          
          string fieldReadOnlyValue = (string)htCachedMetaData[fieldReadOnly];
          //if we cannot find the ReadOnlyField in meta data or the value indicates it is True,
          //we will skip this column, add item should fail if we try to write these readonly fields.
          if (fieldReadOnlyValue == null || fieldReadOnlyValue == "True")
            continue;

          string fieldTitle = "";
          fieldTitle = string.Format("Field_{0}_Title", iField);
          string sFieldTitle = (string)htCachedMetaData[fieldTitle];
          if (sFieldTitle == null)
            continue;

          string fieldName = "";
          fieldName = string.Format("Field_{0}_InternalName", iField);
          string sFieldName = (string)htCachedMetaData[fieldName];
          if (sFieldName == null)
            continue;
          if (sFieldName == "FileLeafRef")
            continue; // we can't change the name of the item with 'Name' field

          string fieldValue = "";
          fieldValue = string.Format("Field_{0}_Value", iField);
          string fieldVal = (string)htCachedMetaData[fieldValue];
          if (fieldVal == null)
            continue;
          if (fieldVal == "N/A" || fieldVal == "***")
            continue;
          fieldVal = SPEncode.HtmlDecode(fieldVal);

          // get each field's type
          string fieldType = "";
          fieldType = string.Format("Field_{0}_TypeAsString", iField);
          string sFieldType = (string)htCachedMetaData[fieldType];
          if (sFieldType == null)
            continue;

          addListItemField(spItem, sFieldTitle, sFieldName, fieldVal, sFieldType);
        }
        m_listItem = spItem;
        spItem.Update();
      }
      catch (Exception ex)
      {
        errExceptionMsg = ex.ToString();
        return -1;
      }

       return 0;
    }

    // subclass has to override this 
    protected virtual ItemStatus ListItemExists(ref string errExceptionMsg, 
      Hashtable htCachedMetaData, out SPListItem item)
    {
      // The default reports ItemStatus.None with no item, so addOtherListItemMetaData creates a
      // new item each time unless a subclass overrides this.
      item = null;
      return ItemStatus.None;
    }

    // subclass has to override this 
    protected virtual ItemStatus LinkListItemExists(ref string errExceptionMsg, 
      Hashtable htCachedMetaData, out SPListItem item)
    {
      // The same default, used by addOtherListItemMetaData when the target list's base template is
      // Links.
      item = null;
      return ItemStatus.None;
    }

    // sub class has to override this
    protected virtual void CreateDicussionBoardItem(bool bTopic, string sDisplayName, out SPListItem spListItem)
    {
      // The default ignores bTopic and sDisplayName and adds a plain item to m_otherList; the item
      // is not saved until the caller calls Update.
      spListItem = m_otherList.Items.Add();
    }

    // sub class has to override this
    protected virtual int SetMultiLineTextFieldProperties(ref string errExceptionMsg, 
      Hashtable htCachedMetaData, ref SPField spField, int nField)
    {
      // Copies the rich-text and line-count settings from the cached metadata onto a multi-line
      // text field and saves the field. Returns 0, or -1 with the message logged at level 1 when
      // spField is not an SPFieldMultiLineText or a property fails.
      try
      {
        SPFieldMultiLineText spMultiLine = (SPFieldMultiLineText)spField;

        //See if fielditem has property 'RichText'
        string fiRichText = String.Format("Field_{0}_IsRichText", nField);
        string fieldRichText = (string)htCachedMetaData[fiRichText];
        if (fieldRichText != null)
        {
          // Only the exact string "False" turns rich text off; any other present value, "false"
          // included, turns it on, and a missing key leaves the setting unchanged.
          if (fieldRichText == "False")
          spMultiLine.RichText = false;
          else 
          spMultiLine.RichText = true;
        }

        //See if fielditem has property 'Number of lines'
        string fiLines = String.Format("Field_{0}_NumberOfLines", nField);
        string fieldLines = (string)htCachedMetaData[fiLines];
        if (fieldLines != null)
        {
          // A non-numeric line count throws into the catch before Update runs, so neither property
          // is saved.
          spMultiLine.NumberOfLines = Convert.ToInt32(fieldLines);
        }
        spMultiLine.Update();
      }
      catch(Exception ex)
    {
      // string.Format with no arguments returns the text unchanged.
      string strInfo = string.Format("Error accessing properties of MultiLineText field.\n\n");
      errExceptionMsg = strInfo + ex.ToString();

      EvEventLogger.Instance.DebugLvl(1,
        EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name),
        errExceptionMsg);

      return -1;
    }
    return 0;
  }

    // Sub classes have to override this
    protected virtual int SetSPUserProperties(ref string errExceptionMsg, Hashtable htCachedMetaData, ref SPField spFI, int nField)
    {
      // The default does nothing and reports success.
      return 0;
    }

    // sub class has to override this
    protected virtual void RestoreMiscellaneousProperties(ref string errExceptionMsg, 
      SPList list, Hashtable htCachedMetaData)
    {
      // Only issue-tracking lists change: EnableAssignedToEmail is off for "False", on for any
      // other value, and unchanged when the key is missing. No list Update is made here.
      // Exceptions are logged at level 3 and swallowed, and errExceptionMsg is not set.
      try
      {
        //Issue List property
        if (list.BaseTemplate == SPListTemplateType.IssueTracking)
        {
          string assignedto = (string)htCachedMetaData["EnableAssignedToEmail"];
          if (assignedto != null)
          {
            SPIssueList spIssueList = (SPIssueList)list;
            if (assignedto == "False")
            {
              spIssueList.EnableAssignedToEmail = false;
            }
            else
            {
              spIssueList.EnableAssignedToEmail = true; ;
            }
          }
        }
      }
      catch(Exception ex)
      {
       EvEventLogger.Instance.DebugLvl(3, 
                                            EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name),
                                            ex.ToString());
      }
    }

    // sub class has to override this as it is applicable to Document and Picture libraries
    protected virtual void RestoreRequestAccessOption(ref string errExceptionMsg, SPList list, Hashtable htCachedMetaData)
    {
      //Document and Picutre Library
      try
      {
        // RequestAccess on the list permissions follows the same rule: "False" turns it off, any
        // other value turns it on, and a missing key leaves it unchanged. Failures are only
        // logged.
        string strReqAccess = (string)htCachedMetaData["RequestAccess"];
        if (strReqAccess != null)
        {
            if (strReqAccess == "False")
            {
                list.Permissions.RequestAccess = false;
            }
            else
            {
                list.Permissions.RequestAccess = true;
            }
        }
      }
      catch(Exception ex)
      {
       EvEventLogger.Instance.DebugLvl(3, 
                                             EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name),
                                             ex.ToString());
      }
    }

    // sub class has to override this as it is applicable to Document and Picture librariies
    protected virtual void RestoreListAdvancedSettings(ref string errExceptionMsg, SPList list, Hashtable htCachedMetaData)
    {
    }


    /// <summary>
    /// Creates or reuses an item in m_otherList and sets its title according to the list type. It
    /// then copies cached fields, adds attachments read from the backup file at filepath, and saves
    /// the item. Returns 0, 1 when the item already exists, 1002 when an attachment was too large
    /// and was written to the staging folder, or -1 on failure.
    /// </summary>
    protected int addOtherListItemMetaData(ref string errExceptionMsg, Hashtable htCachedMetaData, 
                                                     string filepath, 
                                                     string strFolder, 
                                                     XMLHelper xmlPrivileges,
                                                     string sItemName)
    {
      int iRetVal = 0;
      try
      {
        bool bAddItem = false;

        SPListItem  item;
        ItemStatus itemStatus;
        // Links lists use their own existence hook; every other list template uses ListItemExists.
        if (m_otherList.BaseTemplate == SPListTemplateType.Links)
          itemStatus = LinkListItemExists(ref errExceptionMsg, htCachedMetaData, out item);
        else
          itemStatus = ListItemExists(ref errExceptionMsg, htCachedMetaData, out item);

        // Exists returns 1 on every SharePoint version, and None creates a new item below. Any
        // other status keeps the item the hook returned and updates that item in place.
        switch (itemStatus)
        {
          case ItemStatus.Exists:
            if(GetSPVersion() == 3)
            {
              try
              {
                return 1;
              }
              catch(Exception){}
            }
            else
            {
              //Skip item
              return 1;
            }

            break;
          case ItemStatus.None:
            bAddItem = true;
            break;
        }

        string strDisplayName = (string)htCachedMetaData["DisplayName"];
        string strListType = (string)htCachedMetaData["ParentListType"];

        // The list type is compared with the enum's name, i.e. "DiscussionBoard".
        if (SPListTemplateType.DiscussionBoard.ToString() == strListType)
        {
          if (bAddItem)
          {
            //See if discussion item has DisplayName
            if (strDisplayName != null && strDisplayName.Length > 0)
            {
              bool bTopic = false;

              // The display name is trimmed at its last colon only when that colon is not the
              // first character, e.g. "Budget:3" becomes "Budget" while ":3" is kept as it is.
              int idx = strDisplayName.LastIndexOf(':');
              if ( idx > 0 ) strDisplayName = strDisplayName.Substring(0, idx);

              // Without "SPFileSystemObjectType" a plain item is added. "Folder" creates a topic
              // through the hook, and any other value creates a non-topic item through the same
              // hook.
              if ((string)htCachedMetaData["SPFileSystemObjectType"] == null)
              {
                item = m_otherList.Items.Add();
              }
              else
              {
                if ( (string)htCachedMetaData["SPFileSystemObjectType"] == "Folder")
                 bTopic = true;
                else
                 bTopic = false;
                CreateDicussionBoardItem(bTopic, strDisplayName, out item);
              } 
            }
            else
            {
              item = m_otherList.Items.Add();
            }
          }
        }
        else
        {
          if (bAddItem)
          {
            if (strFolder == "")
            {
              item = m_otherList.Items.Add();
            }
            else
            {
               item = m_otherList.Items.Add();
            }
          }
        }
        // An item name starting with ':' means the item has no title of its own. Setting the title
        // and writing the Title field are both skipped, and Title is blanked after the save.
        bool defaultTitle = false;

        if ( sItemName.StartsWith( ":" ) ) defaultTitle = true;

        if ( !defaultTitle )
        {
          //SPList 'Tasks'
          if (m_otherList.BaseTemplate == SPListTemplateType.Tasks)
          {
            // In Tasks lists with DirectAccessBackup "True", the display name goes to "Title" as
            // it is. Otherwise it is HTML-decoded and written through the "Subject"/"Title" pair,
            // and an empty name writes nothing.
            if ((string)htCachedMetaData["DirectAccessBackup"] == "True")
            {
              //IPM title is used for this task list. So use that instead of subject
              if(strDisplayName!=null && strDisplayName.Length != 0)
                addListItemField(item, "Title" , "", strDisplayName, "Text");
            }
            else if(strDisplayName!=null && strDisplayName.Length != 0 )
            {
              addListItemField(item, 
                "Subject" , "Title", SPEncode.HtmlDecode(strDisplayName), "Text");
            }
          }
          //SPList 'Announcements', 'Events'
          else if (
            m_otherList.BaseTemplate == SPListTemplateType.Announcements || 
            m_otherList.BaseTemplate == SPListTemplateType.Events)
          {
            // Announcements and Events write the display name to Title with no null or empty check
            // and no HTML decoding.
            addListItemField(item, "Title" , "", strDisplayName, "Text");
          }
          else if(strDisplayName!=null && strDisplayName.Length != 0 )
          {
            addListItemField(item, 
              "Subject" , "Title", SPEncode.HtmlDecode(strDisplayName), "Text");
          }
        }
        // A missing "TotalFields" converts to 0, and no fields are copied.
        int nFields = Convert.ToInt32((String)htCachedMetaData["TotalFields"]);

        string fieldTitle = null;
        bool bReadOnly = false;
        int nFieldsUpdated = 0;
        try
        {
          for (int iField = 0; iField < nFields; iField++)
          {
            try
            {
              string fieldReadOnly = "";
              fieldReadOnly = String.Format("Field_{0}_ReadOnlyField", iField);
              
              string fieldReadOnlyValue = (string)htCachedMetaData[fieldReadOnly];
              
              if (fieldReadOnlyValue == null || fieldReadOnlyValue == "True")
                bReadOnly = true;
              else
                bReadOnly = false;

              //get each field's title
              string fieldTitle1 = "";
              fieldTitle1 = String.Format("Field_{0}_Title", iField);
              fieldTitle = (string)htCachedMetaData[fieldTitle1];
              if (fieldTitle == null)
                continue;

              if (bReadOnly)
              {
                bool foundProperty = false;
                // Read-only fields, which include fields whose flag is missing, are written only
                // when their still-encoded title appears in strArrayItemReadOnlyProperties. e.g. a
                // read-only field titled "Created" is kept only if "Created" is in that array.
                foreach (string curRoProp in strArrayItemReadOnlyProperties)
                {
                  if (curRoProp.CompareTo(fieldTitle) == 0)
                  {
                    foundProperty = true;
                    break;
                  }
                }
                if (!foundProperty)
                  continue;
              }

              // Unlike the catalog methods, the title and internal name are HTML-decoded here as
              // well as the value.
              fieldTitle = SPEncode.HtmlDecode(fieldTitle);

              string fieldName = "";
              fieldName = String.Format("Field_{0}_InternalName", iField);
              string sFieldName = (string)htCachedMetaData[fieldName];
              if (sFieldName == null)
                continue;
              sFieldName = SPEncode.HtmlDecode(sFieldName);

              //get each field's value
              string fieldValue = "";
              fieldValue = String.Format("Field_{0}_Value", iField);
              string fieldVal = (string)htCachedMetaData[fieldValue];
              if (fieldVal == null)
                continue;
              if (fieldVal == "N/A" || fieldVal == "***")
                continue;
              fieldVal = SPEncode.HtmlDecode(fieldVal);

              //get each field's value
              string fieldType1 = "";
              fieldType1 = String.Format("Field_{0}_TypeAsString", iField);
              string fieldType = (string)htCachedMetaData[fieldType1];
              if (fieldType == null)
               continue;

              // A default-title item keeps its Title unset here so that the later blanking step is
              // the only write to it.
              if (sFieldName == "Title" && defaultTitle)
                continue;

               addListItemField(item, fieldTitle, sFieldName, fieldVal, fieldType);
              nFieldsUpdated++;
            }
            catch(Exception ex)
          {
            // A failing field is logged at level 1 and the loop moves on, so one bad field does
            // not stop the rest.
            EvEventLogger.Instance.Debug(1,
              EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name),
              ex.ToString());
            continue;
          }
        }//EOF iField
        }
        catch(Exception ex)
        {
          EvEventLogger.Instance.Debug(1,
            EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name),
            ex.ToString());
        }
        
        //Add attachments
        int iTotalAttachments = 0;
        // A missing key converts to 0 and a non-numeric one is caught as 0; either way the backup
        // file is not opened.
        try
        {
          iTotalAttachments = Convert.ToInt32((string)htCachedMetaData["TotalAttachments"]);
        }
        catch (Exception)
        {
          iTotalAttachments = 0;
        }

        // The backup file is read from its start: a length-prefixed block first, then one record
        // per attachment.
        if (iTotalAttachments > 0)
        {							
          // Open the BAK file to read the attachments
          Stream inFile = new FileStream(filepath,FileMode.Open,FileAccess.Read);

          //read the # of attachments
          byte[] tempAttachArray = new byte[4];
          // The first four bytes are read as an unsigned length through BitConverter, which uses
          // the machine's byte order. Reading that many bytes moves the stream past this block to
          // the attachment records.
          inFile.Read(tempAttachArray,0, 4);
          uint attachmentsByteLength = System.BitConverter.ToUInt32(tempAttachArray, 0);

          byte[] attachmentsArray = new byte[attachmentsByteLength];
          inFile.Read(attachmentsArray, 0, Convert.ToInt32(attachmentsByteLength));
          // Each record is a 4-byte length followed by that many content bytes, read in order. The
          // names come from "Attachment_{i}_Name" and are matched to records by position.
          for (int i = 0; i < iTotalAttachments; i++)
          {
            //get attachment's name
            string strName = "Attachment_" + i.ToString() + "_Name";
            string attachmentName = (string)htCachedMetaData[strName];
            // A missing name stops the restore with -1 before any further records are read.
            if (attachmentName == null)
            {
              errExceptionMsg = "Error adding attachment. Cannot find attachment name or name is null.";
              return -1;
            }

            //get attachment's size
            byte[] tempArray = new byte[4];
            inFile.Read(tempArray,0,4);
            uint fileByteLength = System.BitConverter.ToUInt32(tempArray, 0);

            // if attachment size is too large, do not add it to the sp list item as attachment\need to be manually moved
            if (!m_bDMMode && (long)fileByteLength >= m_nLargeFileSizeThresholdVal)
            {
                // Outside DM mode, an attachment of at least m_nLargeFileSizeThresholdVal bytes is
                // written to m_strStagingDir by RestoreToLocalFolder and is not attached; e.g.
                // with a 50 MB threshold, a 60 MB attachment goes to disk. A failure returns -1.
                iRetVal = RestoreToLocalFolder(ref errExceptionMsg, ref m_strStagingDir, ref attachmentName, ref inFile, fileByteLength);
                if (0 == iRetVal)
                {
                    string strWarning = string.Format("Restored a LARGE attachment:\"{0}\" to local folder:\"{1}\". This file will have to be uploaded to sharepoint server manually.",
                        attachmentName, m_strStagingDir);
                    EvEventLogger.Instance.DebugLvl(0, "", strWarning);
                    errExceptionMsg += strWarning;
                    // 1002 stays the method's result unless a later step returns another code;
                    // smaller attachments that follow do not reset it.
                    iRetVal = 1002;
                }
                else
                {
                    return -1;
                }
            }
            else
            {
            //get attachment content
              byte[] attachmentContent = new byte[(ulong)fileByteLength];
              // Convert.ToInt32 throws for lengths above int.MaxValue, which reaches the outer
              // catch and returns -1.
              inFile.Read(attachmentContent, 0, Convert.ToInt32((ulong)fileByteLength));

              try
              {
                // A failure to attach one file sets errExceptionMsg and logs at level 0, then the
                // loop goes on with the next record.
                item.Attachments.Add(attachmentName, attachmentContent);
              }
              catch (Exception adde)
              {
                errExceptionMsg = String.Format("Error adding attachment {0}. {1}", attachmentName, adde.Message);
                EvEventLogger.Instance.DebugLvl(0,
                                                EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name),
                                                errExceptionMsg);
                tempArray = null;
                attachmentContent = null;
              }		
              attachmentContent = null;
            } 
            tempArray = null;
          }
          inFile.Close();
        }
        // m_listItem is set before the moderation restore and the save, so it refers to this item
        // even if either of them fails.
        m_listItem = item;

        // check if we have moderation information we need to restore
        if(0 != RestoreListItemModerationInfo(ref errExceptionMsg, ref item, ref htCachedMetaData))
        {
          // A moderation failure is only logged, and the item is still saved.
          EvEventLogger.Instance.DebugLvl(0,
                                          EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name),
                                          String.Format("Failed to update item Moderation Info: {0}", errExceptionMsg));
        }

        // finallly update our list item
        item.Update();

        // After the save, versioning on the parent list, if enabled, is switched off and back on
        // again, with a list Update after each change. Lists without versioning are left alone.
        bool bVersionEnabled = false;
        if (item.ParentList.EnableVersioning == true)
        {
          item.ParentList.EnableVersioning = false;
          item.ParentList.Update();
          bVersionEnabled = true;
        }

        if (bVersionEnabled == true)
        {
          item.ParentList.EnableVersioning = true;
          item.ParentList.Update();
        }

        // The title is blanked only after the main save, through UpdateItemProperty.
        if(defaultTitle)
        {
          item["Title"] = "";
          UpdateItemProperty(ref item);     
        }
      }
      catch (Exception e) 
      {
        // Any exception returns -1 with the full text, even if the item was already saved.
        errExceptionMsg = e.ToString();
        return -1;
      }
      return iRetVal;
    }

    /// <summary>
    /// Sends a document's cached properties to destFileUrl through FPSEPublish, either together
    /// with fileData or as metadata only, depending on m_bAddDocWithFPRPC. Returns 0 or -1; on an
    /// exception only its Message is put in errExceptionMsg.
    /// </summary>
    private int addDocumentMetaData(ref string errExceptionMsg, string destFileUrl, Hashtable htCachedMetaData,  ref byte[] fileData)
    {
      try
      {
        // document checkinComment content
        string backUpCheckInCommentFieldVal= "";

        // Each known property becomes an entry of the form "name;SW|value" with the value
        // HTML-decoded and then passed through EncodeStringForFPRequest, and entries are joined by
        // ';'. e.g. a title and a Status give "vti_title;SW|<title>;Status;SW|<status>".
        string strDataEncodingPrefix = "SW";
        string strMetaDataEncodingPrefix = "SW";
        // Output format for the picture date, written with the format provider held in the class
        // field format.
        string strLastModifiedFormat = "yyyy-MM-ddTHH:mm:ssZ";

        AuthenticationMode AuthMode = AuthenticationMode.None;
        bool bIsNTAuthEnabled, bIsAnonymousEnabled;
        bool bIsSSO;
        bIsNTAuthEnabled = bIsAnonymousEnabled = false;
        bIsSSO = false;

        // The result is not checked, so a failed lookup passes the initial values (mode None, all
        // flags false) on to Initialize.
        if (!GetAuthenticationMode(ref AuthMode, ref bIsSSO, ref bIsNTAuthEnabled, ref bIsAnonymousEnabled, ref errExceptionMsg))
        {
        }

        // The publisher is set up with the job's application, instance, user and authentication
        // settings before any request is sent.
        FPSEPublish fpPublish = new FPSEPublish();

        fpPublish.Initialize(   m_iAppTypeId, 
                                                   m_sAppName, 
                                                   m_sInstance,
                                                   m_sBaseDirectory, 
                                                   m_lJobID, 
                                                   m_iDebugLevel, 
                                                   m_sUserName, 
                                                   m_sPassword, 
                                                   Convert.ToInt32(AuthMode), 
                                                   bIsSSO, 
                                                   bIsNTAuthEnabled, 
                                                   bIsAnonymousEnabled);

        int nFields = Convert.ToInt32((String)htCachedMetaData["TotalFields"]);

        StringBuilder strBuilder = new StringBuilder();
        string strValue;
        // iFieldsExist counts the entries already written, so a ';' is placed only between entries
        // and never before the first one.
        int iFieldsExist=0;

        // vti_title -->TITLE property from document METADATA
        strValue = (string)htCachedMetaData["vti_title"];
        if (strValue != null)
        {
          if (strValue.Length > 0)
          {
            strBuilder.Append( "vti_title;" + strDataEncodingPrefix + "|" );
            strBuilder.Append( FPSEPublish.EncodeStringForFPRequest(SPEncode.HtmlDecode(strValue)) );
            iFieldsExist++;
          }					
        }

        // SPSDescription --> SPSDESCRIPTION property from document METADATA
        strValue = (string)htCachedMetaData["SPSDescription"];
        if (strValue != null)
        {
          if (strValue.Length > 0)
          {

            if (iFieldsExist > 0)
            {
              strBuilder.Append( ";" );
            }
            strBuilder.Append( "SPSDescription;" + strDataEncodingPrefix + "|" );
            strBuilder.Append( FPSEPublish.EncodeStringForFPRequest(SPEncode.HtmlDecode(strValue)) );
            iFieldsExist++;
          }
        }

        // CheckinComments --> checkin comments property set in document
        strValue = (string)htCachedMetaData["CheckinComment"];
        if (strValue != null)
        {
          if (strValue.Length > 0)
          {
            // The encoded comment is also kept on its own, because
            // PutDocumentWithMigrationSematics takes it as a separate argument.
            backUpCheckInCommentFieldVal = FPSEPublish.EncodeStringForFPRequest(SPEncode.HtmlDecode(strValue));
            if (iFieldsExist > 0)
            {
              strBuilder.Append( ";" );
            }
            strBuilder.Append( "vti_sourcecontrolcheckincomment;" + strDataEncodingPrefix + "|" );
            strBuilder.Append( FPSEPublish.EncodeStringForFPRequest(SPEncode.HtmlDecode(strValue)) );

            iFieldsExist++;
          }
        }

        //try to get Owner
        strValue = (string)htCachedMetaData["Owner"];
        if (strValue != null)
        {
          if (strValue.Length > 0)
          {
            if (iFieldsExist > 0)
            {
              strBuilder.Append( ";" );
            }
            strBuilder.Append( "Owner;" + strDataEncodingPrefix + "|" );
            strBuilder.Append( FPSEPublish.EncodeStringForFPRequest(SPEncode.HtmlDecode(strValue)) );
            iFieldsExist++;
          }
        }

        strValue = (string)htCachedMetaData["Status"];
        if (strValue != null)
        {
          if (strValue.Length > 0)
          {
            if (iFieldsExist > 0)
            {
              strBuilder.Append( ";" );
            }
            strBuilder.Append( "Status;" + strDataEncodingPrefix + "|" );
            strBuilder.Append( FPSEPublish.EncodeStringForFPRequest(SPEncode.HtmlDecode(strValue)) );
            iFieldsExist++;
          }
        }

        // direct to db restore for picture library
        string strParentListName = (string)htCachedMetaData["ParentListType"];

        if (null != strParentListName)
        {
          // The picture date, keywords and description are added only when ParentListType is
          // exactly "Picture Library".
          if (strParentListName == "Picture Library")
          {
            // vti_imgdate -->PHOTOTAKENTIME property from document METADATA
            strValue = (string)htCachedMetaData["vti_imgdate"];
            if (strValue != null)
            {
              if (strValue.Length > 0)
              {
                if (iFieldsExist > 0)
                {
                  strBuilder.Append( ";" );
                }
                strBuilder.Append( "vti_imgdate;" + strMetaDataEncodingPrefix + "|" );
                // The cached date is parsed by GetDateTime and rewritten in strLastModifiedFormat
                // before encoding.
                strValue = GetDateTime(strValue, true).ToString(strLastModifiedFormat, format);

                strBuilder.Append( FPSEPublish.EncodeStringForFPRequest(SPEncode.HtmlDecode(strValue)) );
                iFieldsExist++;
              }
            }
            
            //vti_keywords -->KEYWORDS property from document METADATA
            strValue = (string)htCachedMetaData["vti_keywords"];
            if (strValue != null)
            {
              if (strValue.Length > 0)
              {
                if (iFieldsExist > 0)
                {
                  strBuilder.Append( ";" );
                }
                strBuilder.Append( "vti_keywords;" + strDataEncodingPrefix + "|" );
                strBuilder.Append( FPSEPublish.EncodeStringForFPRequest(SPEncode.HtmlDecode(strValue)) );
                iFieldsExist++;
              }
            }
            
            //vti_description -->DESCRIPTION property from picture metadata
            strValue = (string)htCachedMetaData["vti_description"];
            if (strValue != null)
            {
              if (strValue.Length > 0)
              {
                if (iFieldsExist > 0)
                {
                  strBuilder.Append( ";" );
                }
                strBuilder.Append( "vti_description;" + strDataEncodingPrefix + "|" );
                strBuilder.Append( FPSEPublish.EncodeStringForFPRequest(SPEncode.HtmlDecode(strValue)) );
                iFieldsExist++;
              }
            }
          }

        }

        // A trailing ';' lets the custom fields added below follow the known properties; if
        // nothing follows, it is trimmed near the end.
        if (iFieldsExist > 0)
        {
          strBuilder.Append( ";" );
        }

        // A one-character string built from a single byte; it only separates the type from the
        // value inside the two tables below.
        byte [] content = new byte[1];
        content[0] = 0x12;
        string data_value; // char

        Encoding ascii = Encoding.ASCII;
        char[] chars = new char[ascii.GetCharCount(content,0,content.Length)];
        ascii.GetChars(content,0,content.Length,chars,0);
        data_value = new string(chars);

        // Both tables map a field title to type + separator + value, so one string carries both
        // parts until they are split below.
        Hashtable htFields = new Hashtable();
        Hashtable htSPFieldMaps = new Hashtable();

        int idx;

        for (idx = 0; idx < nFields; idx++)
        {

          string fieldTitle = "";
          fieldTitle = String.Format("Field_{0}_Title", idx);
          string sFieldTitle = (string)htCachedMetaData[fieldTitle];

          if (sFieldTitle == null)
          {
            continue;
          }

          string fieldValue = "";
          fieldValue = String.Format("Field_{0}_Value", idx);
          string fieldVal = (string)htCachedMetaData[fieldValue];
          // Unlike the list item methods, values here are not HTML-decoded and "N/A" or "***"
          // values are not filtered out.
          if (fieldVal == null)
            continue;

          string valueFPRPCType = "";
          valueFPRPCType = String.Format("Field_{0}_FPRPC_Type", idx);
          string sFPRPCType = (string)htCachedMetaData[valueFPRPCType];
          // A field with an FPRPC type goes to htFields, and one with only a SharePoint type goes
          // to htSPFieldMaps. A repeated title keeps the last field's entry.
          if(sFPRPCType != null)
          {
            // In DirectAccessBackup restores, a field titled "wikifield" in any letter case is
            // dropped before storing, so it never reaches the request.
            string tempValue = sFPRPCType  + data_value + fieldVal;
            //embedded objects(Wiki) in document library
            if ((string)htCachedMetaData["DirectAccessBackup"] == "True" && sFieldTitle.ToLower() == "wikifield")
              continue;

            htFields[sFieldTitle] = tempValue;
          }
          else
          {
            // get each field's type
            string fieldType = "";
            // "Field_{n}_Type" is preferred and "Field_{n}_TypeAsString" is the fallback; a field
            // with neither is dropped.
            fieldType = String.Format("Field_{0}_Type", idx);
            string sFieldType = (string)htCachedMetaData[fieldType];
            if (sFieldType == null)
            {
              fieldType = String.Format("Field_{0}_TypeAsString", idx);
              sFieldType = (string)htCachedMetaData[fieldType];
            }

            if (sFieldType != null)
            {
              string tempValue = sFieldType + data_value + fieldVal;
              htSPFieldMaps[sFieldTitle] = tempValue;
            }
          }
        }
        
        // The first pass emits each SharePoint-typed title and uses the FPRPC entry when the same
        // title also exists in htFields. The second pass emits the remaining FPRPC titles, so each
        // title is sent once. Hashtable order is not fixed, so the order of these entries can
        // vary.
        foreach(object key in htSPFieldMaps.Keys)
        {
          string fieldTitle = (string)key;
          string fieldName = "";
          string fieldValue = "";

          string tempValue;
          if(htFields.ContainsKey(fieldTitle))
          {
            tempValue = (string)htFields[fieldTitle];
          }
          else
          {
            tempValue = (string)htSPFieldMaps[fieldTitle];
          }

          // The split is made at the first separator: the part before is the type and the part
          // after is the value, e.g. "Text"+sep+"a"+sep+"b" gives type "Text" and value
          // "a"+sep+"b". Without a separator both parts stay empty.
          idx = tempValue.IndexOf(data_value);
          if (idx != -1)
          {
            fieldName = tempValue.Substring(0,idx);
            fieldValue = tempValue.Substring(idx+1);
          }
          AddFieldToFPRPCRequest(ref strBuilder, fieldTitle, fieldName, fieldValue);
        }
        
        // Titles already emitted from htSPFieldMaps are skipped here.
        foreach(object key in htFields.Keys)
        {
          string fieldTitle = (string)key;
          
          if(htSPFieldMaps.ContainsKey(fieldTitle))
            continue;

          string tempValue = (string)htFields[key];
          string fieldName = "";
          string fieldValue = "";
          idx = tempValue.IndexOf(data_value);
          if (idx != -1)
          {
            fieldName = tempValue.Substring(0,idx);
            fieldValue = tempValue.Substring(idx+1);
          }
          
          AddFieldToFPRPCRequest(ref strBuilder, fieldTitle, fieldName, fieldValue);
        }
        
        htSPFieldMaps.Clear();
        htFields.Clear();

        // The last trailing ';', from the known properties or from AddFieldToFPRPCRequest, is
        // removed before sending.
        if (strBuilder.ToString().EndsWith(";"))
            strBuilder.Remove(strBuilder.ToString().Length - 1, 1);

        // With m_bAddDocWithFPRPC set, the bytes, metadata and check-in comment are uploaded
        // together; otherwise only the metadata is applied to destFileUrl. A false result from
        // either call returns -1 and leaves errExceptionMsg unchanged.
        if (m_bAddDocWithFPRPC)
        {
          if(!fpPublish.PutDocumentWithMigrationSematics(destFileUrl, fileData, strBuilder.ToString(), backUpCheckInCommentFieldVal))
            return -1;
        }
        else
        {
          if(!fpPublish.SetDocsMetaInfo(destFileUrl, strBuilder.ToString()))
              return -1;
        }
      }
      catch(Exception exp)
      {
        errExceptionMsg = exp.Message;
        return -1;
      }

      return 0;
    }
  }
}
