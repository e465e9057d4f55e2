/*
 * Reads SharePoint content through the server object model and turns it into tag strings, listing
 * files and byte records for a backup process, overriding hooks of SP2K3DocServer.SPBackup.
 * Discovery runs top-down: GetAllVirtualServers lists web application URLs,
 * GetAllSitesForVirtualServer lists the site collections of one of them, GetAllFoldersForWeb and
 * GetSubFoldersForLists list folders, and GetFilesInList writes one line per item or version to a
 * UTF-8 file. For one such line, GetTimeInfoForListItem locates the item and stores it and its
 * version id in the shared fields m_otherListItem, m_iVersion and m_bIsOtherList, which
 * BackupOtherListItem then reads to build length-prefixed metadata and data buffers, so the two
 * must run in that order. Most other overrides append numbered tags such as Field_3_Value or
 * Group_0_Name, usually followed by a Total tag, to a caller's string or StringBuilder, and report
 * failure through errExceptionMsg and a negative or false result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Runtime.InteropServices;
using SP2K3DocServer;
using SPDocInterface;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Taxonomy;
using SP2K3DocServer.DataMigration;
using SP2K3DocServer.Common;
using System.DirectoryServices;

using System.Xml;
using System.Xml.Serialization;

using ManagedLogging;

using Microsoft.Win32;
using System.ComponentModel;
using Microsoft.SharePoint.Utilities;

namespace MOSS2007
{
    /// <summary>
    /// The Guid attribute fixes the class identifier that COM interop reports for this type, so it
    /// stays the same across builds; changing the value gives the class a new COM identity.
    /// </summary>
    [Guid("E44F4630-8436-4c90-B70A-3F194D04780E")]
    public class SPBackupV3 : SP2K3DocServer.SPBackup
    {
        /// <summary>
        /// An integer cast to SPListTemplateType so that GetFilesInList can use it as a constant
        /// case label in its switch on list.BaseTemplate, next to the named template members.
        /// </summary>
        private const SPListTemplateType LanguagesAndTranslatorsTemplate = (SPListTemplateType)1301;

        /// <summary>
        /// The constructor sets nothing; the m_ fields read by the overrides, such as m_spWeb,
        /// m_otherList and m_iVersion, are inherited from SP2K3DocServer.SPBackup.
        /// </summary>
        public SPBackupV3()
        {
        }

        /// <summary>
        /// Returns true when a list is to be left out of the folder tree; GetAllFoldersForWeb skips
        /// such lists. A list matches only when both its lower-cased title and its base template
        /// agree with one case, so a list titled 'Cache Profiles' built on a document library
        /// template is kept, while the same title on a generic list is filtered. Lists whose
        /// template prints as UserInformation are filtered whatever their title.
        /// </summary>
        protected virtual bool FilterList(Microsoft.SharePoint.SPList list)
        {
            // Defaults to keeping the list; only a matching case below turns it into a skip.
            bool bFilter = false;

            // Reading list.Title can throw; the catch below swallows that so the user-information
            // check further down still runs.
            try
            {

                ///////////////
                // OOTB 
                ///////////////

                switch (list.Title.ToLower())
                {
                    // Templates are compared as text. Here and in the 'distribution groups' case
                    // the expected text is a digit string, which is what Enum.ToString prints only
                    // for a value that has no member name, so these cases match only such template
                    // values.
                    case "converted forms":
                        if (list.BaseTemplate.ToString() == "10102")
                        {
                            bFilter = true;
                        }
                        break;
                    // Most remaining cases lower-case the enum name before comparing, so
                    // 'GenericList' from ToString matches 'genericlist'.
                    case "reporting metadata":
                        if (list.BaseTemplate.ToString().ToLower() == "genericlist")
                        {
                            bFilter = true;
                        }
                        break;
                    case "reporting templates":
                        if (list.BaseTemplate.ToString().ToLower() == "documentlibrary")
                        {
                            bFilter = true;
                        }
                        break;
                    case "form templates":
                        if (list.BaseTemplate.ToString().ToLower() == "documentlibrary")
                        {
                            bFilter = true;
                        }
                        break;
                    // A title alone never filters a list: 'administrator tasks' must also sit on
                    // the template whose name prints as AdminTasks.
                    case "administrator tasks": // MOSS2007
                        if (list.BaseTemplate.ToString().ToLower() == "admintasks")
                        {
                            bFilter = true;
                        }
                        break;
                    case "content deployment jobs":
                        if (list.BaseTemplate.ToString().ToLower() == "genericlist")
                        {
                            bFilter = true;
                        }
                        break;
                    case "content deployment paths":
                        if (list.BaseTemplate.ToString().ToLower() == "genericlist")
                        {
                            bFilter = true;
                        }
                        break;
                    case "job reports":
                        if (list.BaseTemplate.ToString().ToLower() == "genericlist")
                        {
                            bFilter = true;
                        }
                        break;
                    case "distribution groups":
                        if (list.BaseTemplate.ToString() == "1210")
                        {
                            bFilter = true;
                        }
                        break;
                    case "resources":
                        if (list.BaseTemplate.ToString().ToLower() == "links")
                        {
                            bFilter = true;
                        }
                        break;
                    case "helpfold":
                        if (list.BaseTemplate.ToString().ToLower() == "documentlibrary")
                        {
                            bFilter = true;
                        }
                        break;
                    case "migration profile list":
                        if (list.BaseTemplate.ToString().ToLower() == "genericlist")
                        {
                            bFilter = true;
                        }
                        break;
                    case "cache profiles":
                        if (list.BaseTemplate.ToString().ToLower() == "genericlist")
                        {
                            bFilter = true;
                        }
                        break;
                    case "content and structure reports":
                        if (list.BaseTemplate.ToString().ToLower() == "genericlist")
                        {
                            bFilter = true;
                        }
                        break;
                    case "long running operation status":
                        if (list.BaseTemplate.ToString().ToLower() == "genericlist")
                        {
                            bFilter = true;
                        }
                        break;
                    case "notification list":
                        if (list.BaseTemplate.ToString().ToLower() == "genericlist")
                        {
                            bFilter = true;
                        }
                        break;
                    case "quick deploy items":
                        if (list.BaseTemplate.ToString().ToLower() == "genericlist")
                        {
                            bFilter = true;
                        }
                        break;
                    case "relationships list":
                        if (list.BaseTemplate.ToString().ToLower() == "genericlist")
                        {
                            bFilter = true;
                        }
                        break;
                    case "reusable content":
                        if (list.BaseTemplate.ToString().ToLower() == "genericlist")
                        {
                            bFilter = true;
                        }
                        break;
                    case "variation labels":
                        if (list.BaseTemplate.ToString().ToLower() == "genericlist")
                        {
                            bFilter = true;
                        }
                        break;
                    // Workflow task lists are recognised by title plus the Tasks template; a task
                    // list renamed to any other title is kept.
                    case "workflow tasks":
                        if (list.BaseTemplate.ToString().ToLower() == "tasks")
                        {
                            bFilter = true;
                        }
                        break;
                }
            }
            catch (Exception)
            {
                // ignore, unable to get the Title
            }

            // Runs independently of the title switch, so a list whose Title cannot be read is
            // still filtered when its template prints as UserInformation; exceptions here are
            // swallowed too and leave bFilter as it was.
            try
            {
                // get user lists etc
                if (list.BaseTemplate.ToString().ToLower() == "userinformation")
                    bFilter = true;
            }
            catch
            {
            }
            // In GetAllFoldersForWeb a true result means the list never reaches arrFolders.
            return bFilter;
        }

        /// <summary>
        /// Creates a fresh DMHandlerV3 on every call, passing the job id, stub flag and reference
        /// time through unchanged; no handler is kept on this object.
        /// </summary>
        public override SP2K3DocServer.DataMigration.DMHandler GetDMHandler(System.Int64 nJobID, bool createStubs, uint referenceTime)
        {
            return new SP2K3DocServer.DataMigration.DMHandlerV3(nJobID, createStubs, referenceTime);
        }

        public override string WebConfigSafeControlDescription
        {
            get
            {
                // A fixed assembly display name (name, version, culture, public key token)
                // returned as the WebConfigSafeControlDescription value; being a literal, it has
                // to be edited by hand if that assembly's version or signing key changes.
                return "DMWebPartV3, Version=8.0.0.0, Culture=neutral, PublicKeyToken=491c4c8e1e5b9471";
            }
        }

        ////////////////////////////////////////////////////////////////////////////
        // This method was migrated to C#. This method gets all the virtual servers 
        // on the SP computer and adds them to an array list and returns the arrayList
        ////////////////////////////////////////////////////////////////////////////
        protected override int GetAllVirtualServers(ref System.String errExceptionMsg, ref System.Collections.ArrayList arrServers)
        {
            // Collects the Default-zone URL of every web application except the administration
            // one, skipping applications without site collections unless m_iAppTypeId is 607, and
            // leaves them de-duplicated and sorted in arrServers. After an exception the method
            // still returns 0; failure shows only as text in errExceptionMsg, and arrServers may
            // then hold a partial, unsorted list.
            try
            {
                ///////////////////////////////////////////////////////////////////////////
                // Call to get all the virtual Servers in the local virtual computer.
                ///////////////////////////////////////////////////////////////////////////
                Microsoft.SharePoint.Administration.SPWebApplicationCollection sp2k7WebApllicationCollection = Microsoft.SharePoint.Administration.SPWebService.ContentService.WebApplications;

                // Entries already present in arrServers from the caller stay in place and are not
                // added a second time.
                foreach (Microsoft.SharePoint.Administration.SPWebApplication sp2k7WebApplication in sp2k7WebApllicationCollection)
                {
                    ////////////////////////////////////////////////////////////////
                    // Skipping the Administration web service web application.
                    ////////////////////////////////////////////////////////////////
                    if (sp2k7WebApplication.IsAdministrationWebApplication)
                        continue;

                    ///////////////////////////////// ////////////////////////////////
                    // GalaxyRestoreV3 performs restore operation on existing
                    // Web Application, even if that Web Application does not have
                    // any content database, if the value of the variable 'm_iAppTypeId'
                    // is equal to 607 .
                    ///////////////////////////////////////////////////////////////////
                    if (sp2k7WebApplication.Sites.Count <= 0 && 607 != m_iAppTypeId)
                        continue;

                    //////////////////////////////////////////////////////////
                    // WebApplication URL..
                    //////////////////////////////////////////////////////////
                    String applicationName = sp2k7WebApplication.GetResponseUri(Microsoft.SharePoint.Administration.SPUrlZone.Default).ToString();

                    //////////////////////////////////////////////////////////
                    // Getting GUId of the WebApplication if the value of the 
                    // variable 'm_iAppTypeId' is equal to 607.
                    //////////////////////////////////////////////////////////
                    if (607 == m_iAppTypeId)
                    {
                        String applicationGuid = sp2k7WebApplication.Id.ToString();
                        if (applicationGuid != null)
                        {
                            applicationName += "{";
                            applicationName += applicationGuid;
                            applicationName += "}";
                        }
                    }


                    ///////////////////////////////////////////////////////////////
                    // Adding webapplication names to array list.
                    ///////////////////////////////////////////////////////////////
                    if (!arrServers.Contains(applicationName))
                    {
                        // ArrayList.Contains compares strings with Equals, which is
                        // case-sensitive, so two applications with identical Default URLs collapse
                        // into one entry.
                        arrServers.Add(applicationName);
                    }
                }

                //////////////////////////////////////////////////////////////////////////
                // Sorting the webapplication list.
                //////////////////////////////////////////////////////////////////////////
                arrServers.Sort();
            }
            catch (Exception e)
            {
                // The full exception text, stack trace included, is returned; the Sort inside the
                // try is skipped on this path.
                errExceptionMsg = e.ToString();
            }
            // Always 0: callers have to look at errExceptionMsg, not the return value, to detect a
            // failure.
            return 0;
        }
        /// <summary>
        /// Appends two tags for lookup field number numFieldsAccessed; for field 3 allowing
        /// multiple values the first is
        /// '&lt;Field_3_AllowMultiple&gt;True&lt;/Field_3_AllowMultiple&gt;'. The tag name
        /// UnlmitedLength is spelled exactly as GetMultiLineTextFieldProperties spells it, so both
        /// writers must keep the same text.
        /// </summary>
        protected override void GetLookupProperties(ref System.String xmlFieldString, SPFieldLookup spLU, System.Int32 numFieldsAccessed)
        {
            xmlFieldString = xmlFieldString + String.Format("<Field_{0}_AllowMultiple>{1}</Field_{2}_AllowMultiple>", numFieldsAccessed, (spLU.AllowMultipleValues).ToString(), numFieldsAccessed);
            // Neither line is guarded, so an exception from either property reaches the caller,
            // after the first tag when only the second one fails.
            xmlFieldString = xmlFieldString + String.Format("<Field_{0}_UnlmitedLength>{1}</Field_{2}_UnlmitedLength>", numFieldsAccessed, (spLU.UnlimitedLengthInDocumentLibrary).ToString(), numFieldsAccessed);
        }

        /// <summary>
        /// Appends user-field settings for field number numFieldsAccessed, each in its own try so a
        /// property that throws drops only its own tag. The cast sits outside every try: passing a
        /// field that is not an SPFieldUser throws InvalidCastException to the caller before
        /// anything is appended.
        /// </summary>
        protected override void GetSPUserProperties(ref System.String xmlFieldString, SPField spFI, System.Int32 numFieldsAccessed)
        {
            String sRetVal = "";
            SPFieldUser userSPField = (SPFieldUser)spFI;
            try
            {
                // sRetVal is reused for each value and only overwritten when the property read
                // succeeds.
                sRetVal = userSPField.AllowMultipleValues.ToString();
                xmlFieldString = xmlFieldString + String.Format("<Field_{0}_Mult>{1}</Field_{2}_Mult>", numFieldsAccessed, sRetVal, numFieldsAccessed);
            }
            catch
            {
                // ignore not exist
            }

            try
            {
                sRetVal = userSPField.LookupField;
                xmlFieldString = xmlFieldString + String.Format("<Field_{0}_LookupField>{1}</Field_{2}_LookupField>", numFieldsAccessed, sRetVal, numFieldsAccessed);
            }
            catch
            {
                // ignore not exist
            }

            try
            {
                // SelectionMode is an enum, so String.Format writes its member name, for example
                // PeopleOnly.
                xmlFieldString = xmlFieldString + String.Format("<Field_{0}_UserSelectionMode>{1}</Field_{2}_UserSelectionMode>", numFieldsAccessed, userSPField.SelectionMode, numFieldsAccessed);
            }
            catch
            {
                // ignore not exist
            }

            try
            {
                // SelectionGroup is an integer and is written as its decimal text.
                xmlFieldString = xmlFieldString + String.Format("<Field_{0}_SelectionGroup>{1}</Field_{2}_SelectionGroup>", numFieldsAccessed, userSPField.SelectionGroup, numFieldsAccessed);
            }
            catch
            {
                // ignore not exist
            }
        }

        /// <summary>
        /// Appends one block of WorkFlow_n_ tags per workflow association of the list, numbered
        /// from 0, then an optional spdirectdip marker and TotalWorkFlows. Each block is built in
        /// sWFInfo and appended only when complete, so a failure in an unguarded property
        /// (AssociationData or the start flags) jumps to the outer catch, which keeps earlier
        /// blocks but writes neither the failing block nor the total.
        /// </summary>
        protected override void GetSPWorkFlows(ref System.String errExceptionMsg, ref System.String xmlDataString, SPList list, System.Int32 listType)
        {
            try
            {
                Microsoft.SharePoint.Workflow.SPWorkflowAssociationCollection sp2k7WorkFlowAssociations = list.WorkflowAssociations;
                System.Int32 numWorkFlows = 0;
                foreach (Microsoft.SharePoint.Workflow.SPWorkflowAssociation sp2k7Workflow in sp2k7WorkFlowAssociations)
                {
                    String sWFInfo = "";

                    // Name and InternalName are HTML-encoded because they are free text placed
                    // between tags; indexes and booleans are written as they are.
                    sWFInfo = String.Format("<WorkFlow_{0}_Title>{1}</WorkFlow_{2}_Title>",
                        numWorkFlows,
                        SPEncode.HtmlEncode(sp2k7Workflow.Name),
                        numWorkFlows);
                    sWFInfo += String.Format("<WorkFlow_{0}_InternalName>{1}</WorkFlow_{2}_InternalName>",
                        numWorkFlows,
                        SPEncode.HtmlEncode(sp2k7Workflow.InternalName),
                        numWorkFlows);
                    // the template may be null or not have a name in some cases
                    try
                    {
                        // BaseTemplate can be null; the NullReferenceException from .Name is
                        // caught so only the Template tag is left out.
                        sWFInfo += String.Format("<WorkFlow_{0}_Template>{1}</WorkFlow_{2}_Template>",
                            numWorkFlows,
                            SPEncode.HtmlEncode(sp2k7Workflow.BaseTemplate.Name),
                            numWorkFlows);
                    }
                    catch (System.Exception x)
                    {
                        // Only x.ToString() runs here; the exception is neither logged nor
                        // reported to the caller.
                        x.ToString();
                    }

                    ////////////////////////////////////////////////////////////////////////
                    // Retrieveing the description of workflows.
                    ////////////////////////////////////////////////////////////////////////
                    String sDescription = "";
                    try
                    {
                        sDescription = sp2k7Workflow.Description;
                        // An empty description writes no tag; the task list and history list
                        // titles below follow the same rule, so these three tags are optional in
                        // the output.
                        if (sDescription != "")
                        {
                            sWFInfo += String.Format("<WorkFlow_{0}_Description>{1}</WorkFlow_{2}_Description>",
                                numWorkFlows,
                                SPEncode.HtmlEncode(sDescription),
                                numWorkFlows);
                        }
                    }
                    catch
                    {
                    }

                    ////////////////////////////////////////////////////////////////////////
                    // Retrieveing the task list title of workflows.
                    ////////////////////////////////////////////////////////////////////////
                    String sTaskListTitle = "";
                    try
                    {
                        // The title of the list that receives the workflow's tasks; an empty title
                        // writes nothing.
                        sTaskListTitle = sp2k7Workflow.TaskListTitle;
                        if (sTaskListTitle != "")
                        {
                            sWFInfo += String.Format("<WorkFlow_{0}_TaskListTitle>{1}</WorkFlow_{2}_TaskListTitle>",
                                numWorkFlows,
                                SPEncode.HtmlEncode(sTaskListTitle),
                                numWorkFlows);
                        }
                    }
                    catch
                    {
                    }

                    ////////////////////////////////////////////////////////////////////////
                    // Retrieveing the history list title of workflows.
                    ////////////////////////////////////////////////////////////////////////
                    String sHistoryListTitle = "";
                    try
                    {
                        sHistoryListTitle = sp2k7Workflow.HistoryListTitle;
                        if (sHistoryListTitle != "")
                        {
                            sWFInfo += String.Format("<WorkFlow_{0}_HistoryListTitle>{1}</WorkFlow_{2}_HistoryListTitle>",
                                numWorkFlows,
                                SPEncode.HtmlEncode(sHistoryListTitle),
                                numWorkFlows);
                        }
                    }
                    catch
                    {
                    }

                    // This format string reuses {0} in the closing tag instead of a third
                    // argument, which gives the same output as the other tags, e.g.
                    // '<WorkFlow_0_AssociationData>...</WorkFlow_0_AssociationData>'. It is not
                    // guarded, so an exception here abandons the remaining associations.
                    sWFInfo += String.Format("<WorkFlow_{0}_AssociationData>{1}</WorkFlow_{0}_AssociationData>",
                        numWorkFlows,
                        SPEncode.HtmlEncode(sp2k7Workflow.AssociationData));
                    // The four start flags are booleans and are written as True or False.
                    sWFInfo += String.Format("<WorkFlow_{0}_AllowAsyncManualStart>{1}</WorkFlow_{2}_AllowAsyncManualStart>",
                        numWorkFlows,
                        sp2k7Workflow.AllowAsyncManualStart,
                        numWorkFlows);
                    sWFInfo += String.Format("<WorkFlow_{0}_AllowManual>{1}</WorkFlow_{2}_AllowManual>",
                        numWorkFlows,
                        sp2k7Workflow.AllowManual,
                        numWorkFlows);
                    sWFInfo += String.Format("<WorkFlow_{0}_AutoStartChange>{1}</WorkFlow_{2}_AutoStartChange>",
                        numWorkFlows,
                        sp2k7Workflow.AutoStartChange,
                        numWorkFlows);
                    sWFInfo += String.Format("<WorkFlow_{0}_AutoStartCreate>{1}</WorkFlow_{2}_AutoStartCreate>",
                        numWorkFlows,
                        sp2k7Workflow.AutoStartCreate,
                        numWorkFlows);

                    // Incremented only after the block is complete, so the first association uses
                    // index 0 and the final value equals the number of blocks written.
                    numWorkFlows++;
                    // Appends to the caller's string, so content already in xmlDataString is kept
                    // in front.
                    xmlDataString = xmlDataString + sWFInfo;
                }
                // UseSPDirectDip comes from the base class; the marker sits between the last block
                // and the total.
                if (UseSPDirectDip)
                {
                    xmlDataString = xmlDataString + "<spdirectdip>1</spdirectdip>";
                }
                // With two associations the output ends with '<TotalWorkFlows>2</TotalWorkFlows>'
                // after blocks 0 and 1; with none, only the optional marker and a total of 0 are
                // written.
                xmlDataString = xmlDataString + "<TotalWorkFlows>";
                xmlDataString = xmlDataString + numWorkFlows.ToString();
                xmlDataString = xmlDataString + "</TotalWorkFlows>";
            }
            catch
            {
                //////////////////////////////////////////////////////////////////
                // Exception thrown if the List BaseTemplate is Picture Library..
                //////////////////////////////////////////////////////////////////
                ;
            }

        }

        /// <summary>
        /// Reads the list's workflow associations straight from its content database instead of
        /// through the object model. The query text is SQLQueries.listAssocQuery filled with
        /// database name, web id, site id and list id; results replace xmlDataString with one line
        /// per non-empty cell of the first four columns. Returns -1 with a message when connecting
        /// or querying fails, otherwise 0, leaving xmlDataString untouched when no rows come back.
        /// </summary>
        protected override int GetListWorkFlowAssociations(ref System.String errExceptionMsg, ref System.String xmlDataString, SPList list, System.Int32 listType)
        {
            string sListID = (list.ID).ToString();
            // Server and database name come from the site's ContentDatabase, so the connection
            // goes to the SQL server that hosts this list's data.
            string sDBHost = list.ParentWeb.Site.ContentDatabase.Server;
            string sContent = list.ParentWeb.Site.ContentDatabase.Name;
            string sSiteID = list.ParentWeb.Site.ID.ToString();
            string sWebId = list.ParentWeb.ID.ToString();

            // Placeholder order is {0} database name, {1} web id, {2} site id, {3} list id; the
            // values are inserted as text into the query string.
            string sQuery = String.Format(SQLQueries.listAssocQuery, sContent, sWebId, sSiteID, sListID);

            // allocate new object
            SPSQLConnection.CSingletonSPSQLConnection spObj = SPSQLConnection.CSingletonSPSQLConnection.GetInstance();
            String sConnErrMsg = "";
            // Connect is called on the singleton from GetInstance on every call of this method;
            // its error text becomes errExceptionMsg when it fails.
            bool bConnStatus = spObj.Connect(sDBHost, out sConnErrMsg);
            if (bConnStatus == false)
            {
                errExceptionMsg = sConnErrMsg;
                return -1;
            }

            System.Data.DataSet oDataSet;
            // The results come back as a DataSet, of which only Tables[0] is read.
            bConnStatus = spObj.runQueryWithResults(sQuery, out oDataSet);
            if (bConnStatus == false)
            {
                errExceptionMsg = "Failed to run GetAssociation Query";
                return -1;
            }

            // if no association, return
            if (oDataSet.Tables[0].Rows.Count == 0)
                return 0;

            System.Text.StringBuilder xmlString = new System.Text.StringBuilder();

            // The loop counters are long, but each is cast to Int32 before indexing the rows and
            // cells.
            for (long iRow = 0; iRow < oDataSet.Tables[0].Rows.Count; iRow++)
            {
                for (long iCol = 0; iCol < oDataSet.Tables[0].Columns.Count; iCol++)
                {
                    string cellVal = "";

                    // Only columns 0 to 3 set cellVal; any further columns leave it empty and are
                    // dropped by the length check. Two rows of four non-empty cells produce eight
                    // lines.
                    switch (iCol)
                    {
                        case 0:
                            cellVal = oDataSet.Tables[0].Rows[(Int32)iRow][(Int32)iCol].ToString();
                            break;
                        case 1:
                            cellVal = oDataSet.Tables[0].Rows[(Int32)iRow][(Int32)iCol].ToString();
                            break;
                        case 2:
                            cellVal = oDataSet.Tables[0].Rows[(Int32)iRow][(Int32)iCol].ToString();
                            break;
                        case 3:
                            cellVal = oDataSet.Tables[0].Rows[(Int32)iRow][(Int32)iCol].ToString();
                            break;
                    }

                    // Empty strings and DBNull cells, whose ToString is the empty string, are
                    // skipped, so a line's position does not reveal its column.
                    if (cellVal.Length > 0)
                    {
                        xmlString.Append(cellVal);
                        xmlString.AppendLine();
                    }
                }
            }

            // Assigns rather than appends: whatever the caller had in xmlDataString is replaced.
            xmlDataString = xmlString.ToString();
            return 0;
        }

        /// <summary>
        /// Adds the URL of every site collection in the web application whose Default-zone URL
        /// equals sVirtualServerURL, skipping the path /SSP/ADMIN, then sorts arrSites. Every path
        /// returns 0: an unknown URL returns before sorting with arrSites unchanged, and an
        /// exception is discarded without any message, leaving a partial list that is still sorted.
        /// </summary>
        protected override int GetAllSitesForVirtualServer(String sVirtualServerURL, ref System.String errExceptionMsg, ref System.Collections.ArrayList arrSites)
        {
            try
            {
                //////////////////////////////////////////////////////////////////////////
                // Get all Web Applications.
                //////////////////////////////////////////////////////////////////////////
                Microsoft.SharePoint.Administration.SPWebApplicationCollection sp2k7WebApplicationCollection = Microsoft.SharePoint.Administration.SPWebService.ContentService.WebApplications;

                Microsoft.SharePoint.Administration.SPWebApplication sp2k7WebApplication = null;

                foreach (Microsoft.SharePoint.Administration.SPWebApplication sp2k7WebApp in sp2k7WebApplicationCollection)
                {
                    //////////////////////////////////////////////////////////////////////////
                    // Compare the Web Applications URL.
                    //////////////////////////////////////////////////////////////////////////
                    if (sp2k7WebApp.GetResponseUri(Microsoft.SharePoint.Administration.SPUrlZone.Default).ToString().CompareTo(sVirtualServerURL) == 0)
                    {
                        // String.CompareTo is case-sensitive, so sVirtualServerURL must be spelled
                        // exactly as GetResponseUri prints it, the plain form GetAllVirtualServers
                        // adds when no id is appended; the first match ends the search.
                        sp2k7WebApplication = sp2k7WebApp;
                        break;
                    }
                }

                //////////////////////////////////////////////////////////////////////////
                // If no Web Application found.
                //////////////////////////////////////////////////////////////////////////
                if (sp2k7WebApplication == null)
                {
                    // No matching application: nothing is added and errExceptionMsg is not set.
                    return 0;
                }

                //////////////////////////////////////////////////////////////////////////
                // Getting the Sites in the Web Application.
                //////////////////////////////////////////////////////////////////////////
                Microsoft.SharePoint.Administration.SPSiteCollection siteCollection = sp2k7WebApplication.Sites;

                // Enumerating SPSiteCollection yields SPSite objects holding unmanaged resources,
                // which the Close and Dispose calls below release for each site that reaches them.
                foreach (Microsoft.SharePoint.SPSite site in siteCollection)
                {
                    //////////////////////////////////////////////////////////////////////////
                    // Getting rid of the admin site
                    //////////////////////////////////////////////////////////////////////////
                    if (site.ServerRelativeUrl.ToUpper() == "/SSP/ADMIN")
                        continue;

                    //////////////////////////////////////////////////////////////////////////
                    // Add the site to the site arraylist.
                    //////////////////////////////////////////////////////////////////////////
                    if (!arrSites.Contains(site.Url.ToString()))
                    {
                        // Site URLs are absolute; duplicates against existing entries are ignored
                        // with a case-sensitive comparison.
                        arrSites.Add(site.Url.ToString());
                    }

                    // Close and Dispose are called right after the URL is taken, so no site object
                    // stays open across iterations.
                    site.Close();
                    site.Dispose();
                }
            }
            catch (System.Exception e)
            {
                // The exception is discarded; nothing reaches errExceptionMsg.
                e.ToString();
            }

            //////////////////////////////////////////////////////////////////////////
            // Sort the site arrayList
            //////////////////////////////////////////////////////////////////////////
            arrSites.Sort();
            return 0;
        }
        /// <summary>
        /// Finds the web application whose Default-zone URL equals sVirtualServerUrl and sets
        /// sWebConfigLocation to the IIS directory of its zones. Returns -1 with a message when the
        /// application is unknown, when the resulting path is empty, or on any exception; 0 on
        /// success.
        /// </summary>
        protected override int GetWebConfigLocation(ref System.String errExceptionMsg, ref System.String sWebConfigLocation, System.String sVirtualServerUrl)
        {
            try
            {

                ///////////////////////////////////////////////////////////////////
                // Get all the Web Applications
                ///////////////////////////////////////////////////////////////////
                Microsoft.SharePoint.Administration.SPWebApplicationCollection sp2k7WebApplicationCollection = Microsoft.SharePoint.Administration.SPWebService.ContentService.WebApplications;

                Microsoft.SharePoint.Administration.SPWebApplication sp2k7WebApplication = null;

                ////////////////////////////////////////////////////////////////////
                // Compare Web Application's URL with the specified Web Application
                // URL.
                ////////////////////////////////////////////////////////////////////
                foreach (Microsoft.SharePoint.Administration.SPWebApplication sp2k7WebApp in sp2k7WebApplicationCollection)
                {
                    // Same exact, case-sensitive URL match as GetAllSitesForVirtualServer; the
                    // first match ends the search.
                    if (sp2k7WebApp.GetResponseUri(Microsoft.SharePoint.Administration.SPUrlZone.Default).ToString().CompareTo(sVirtualServerUrl) == 0)
                    {
                        sp2k7WebApplication = sp2k7WebApp;
                        break;
                    }
                }

                if (sp2k7WebApplication != null)
                {
                    ////////////////////////////////////////////////////////////////////
                    // Iterate through the Web.Config's information for the specific
                    // Web Application.
                    ////////////////////////////////////////////////////////////////////
                    foreach (Microsoft.SharePoint.Administration.SPIisSettings sp2k7WebConfigInfo in sp2k7WebApplication.IisSettings.Values)
                    {
                        // Each zone's IIS settings overwrite the previous value, so with several
                        // extended zones the result is the Path of whichever zone the dictionary
                        // yields last. Path is a DirectoryInfo whose ToString gives the directory
                        // path.
                        sWebConfigLocation = sp2k7WebConfigInfo.Path.ToString();
                    }
                }
                else
                {
                    errExceptionMsg = String.Format("Cannot find WebApplication: '{0}'.", sVirtualServerUrl);

                    return -1;
                }

                // When the application has no IIS settings this check sees the caller's initial
                // value, so callers pass an empty string; a null would throw here and come back as
                // -1 through the catch.
                if (sWebConfigLocation.Length == 0)
                {
                    errExceptionMsg = String.Format("Cannot find Web.Config path for Application: '{0}'.", sVirtualServerUrl);
                    return -1;
                }
            }
            catch (System.Exception e)
            {
                errExceptionMsg = e.ToString();
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Makes sure a feature folder named Pelvevel holding Feature.xml and Pelvevel.xml, plus
        /// GalaxyRecallV3.aspx under TEMPLATE\LAYOUTS, exist below the install location read from
        /// the registry, copying any absent file from sBinDir. bFilesExist starts true and turns
        /// false as soon as a folder is created or a file copied. Returns -1 when the registry key
        /// or its Location value is absent (without setting errExceptionMsg) or when an IOException
        /// occurs (with a message); files already present are left as they are.
        /// </summary>
        public int CheckAndCopyRecallMenuFiles(ref System.String errExceptionMsg, ref System.String sSharePointDir, System.String sBinDir, ref bool bFilesExist)
        {
            bFilesExist = true;
            // OpenSubKey opens the key read-only under HKEY_LOCAL_MACHINE and yields null, not an
            // exception, when the key does not exist.
            RegistryKey regKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Shared Tools\Web Server Extensions\14.0");

            if (regKey == null)
            {
                return -1;
            }

            // The default "" covers an absent Location value. The value is joined directly with
            // 'TEMPLATE\...', so it must end with a backslash: 'C:\Root\' gives
            // 'C:\Root\TEMPLATE\FEATURES\Pelvevel'.
            sSharePointDir = regKey.GetValue("Location", "").ToString();
            if (sSharePointDir.Length == 0)
            {
                //
                // no registry info..
                //
                return -1;
            }
            regKey.Close();

            String sCopyDir = String.Format("{0}{1}", sSharePointDir, @"TEMPLATE\FEATURES\Pelvevel");

            // Only IOException is caught around CreateDirectory and the copies below;
            // UnauthorizedAccessException and other exceptions reach the caller.
            if (!System.IO.Directory.Exists(sCopyDir))
            {
                try
                {
                    System.IO.Directory.CreateDirectory(sCopyDir);
                }
                catch (System.IO.IOException e)
                {
                    errExceptionMsg = String.Format("Error while creating directory {0}: {1}", sCopyDir, e.ToString());
                    return -1;
                }
                bFilesExist = false;
            }

            String sDestFile = String.Format("{0}\\{1}", sCopyDir, "Feature.xml");
            // File.Copy without the overwrite flag throws if the destination exists, so each copy
            // runs only after this existence check.
            if (!System.IO.File.Exists(sDestFile))
            {
                // copy file..
                String sSrcFile = String.Format("{0}\\{1}", sBinDir, "Feature.xml");
                try
                {
                    System.IO.File.Copy(sSrcFile, sDestFile);
                }
                catch (System.IO.IOException e)
                {
                    errExceptionMsg = String.Format("Error while copying file {0}: {1}", "Feature.xml", e.ToString());
                    return -1;
                }
                bFilesExist = false;
            }

            sDestFile = String.Format("{0}\\{1}", sCopyDir, "Pelvevel.xml");
            if (!System.IO.File.Exists(sDestFile))
            {
                // copy file..
                String sSrcFile = String.Format("{0}\\{1}", sBinDir, "Pelvevel.xml");
                try
                {
                    System.IO.File.Copy(sSrcFile, sDestFile);
                }
                catch (System.IO.IOException e)
                {
                    errExceptionMsg = String.Format("Error while copying file {0}: {1}", "Pelvevel.xml", e.ToString());
                    return -1;
                }
                bFilesExist = false;
            }

            // GalaxyRecallV3.aspx goes into the LAYOUTS folder under TEMPLATE, not into the
            // feature folder; that folder is not created here, so if it is absent the
            // DirectoryNotFoundException (an IOException) yields -1.
            sDestFile = String.Format("{0}{1}\\{2}", sSharePointDir, @"TEMPLATE\LAYOUTS", "GalaxyRecallV3.aspx");
            if (!System.IO.File.Exists(sDestFile))
            {
                // copy file..
                String sSrcFile = String.Format("{0}\\{1}", sBinDir, "GalaxyRecallV3.aspx");
                try
                {
                    System.IO.File.Copy(sSrcFile, sDestFile);
                }
                catch (System.IO.IOException e)
                {
                    errExceptionMsg = String.Format("Error while copying file {0}: {1}", "GalaxyRecallV3.aspx", e.ToString());
                    return -1;
                }
                bFilesExist = false;
            }
            // 0 whether or not files were copied; the caller tells the cases apart through
            // bFilesExist.
            return 0;
        }

        /// <summary>
        /// Copies the recall-menu files through CheckAndCopyRecallMenuFiles and, only when
        /// something had to be created or copied, runs STSADM -o installfeature for the Pelvevel
        /// feature. bMenuEnabled reports whether STSADM was launched; errExceptionMsg collects a
        /// status line plus, if the process exits within 45 seconds, its standard output.
        /// </summary>
        public override int InstallRecallMenu(ref System.String errExceptionMsg, System.String sBinDir, ref bool bMenuEnabled)
        {
            // This text stays as the result when every file was already in place and no install
            // runs.
            errExceptionMsg = "No need to run STSADM to Install the Recall Menu";
            bMenuEnabled = false;

            String sSharePointDir = "";
            bool bFiles = false;
            int iRet = CheckAndCopyRecallMenuFiles(ref errExceptionMsg, ref sSharePointDir, sBinDir, ref bFiles);
            // A failure of the check returns -1 with bMenuEnabled still false.
            if (iRet < 0)
            {
                // error
                return -1;
            }
            if (bFiles)
            {
                // files exist, nothing to do
                return 0;
            }

            // Set before the process starts, so it stays true even when launching STSADM fails and
            // -1 is returned.
            bMenuEnabled = true;
            errExceptionMsg = "Executing STSADM to Install Recall Menu \r\n";
            try
            {
                // The executable path is wrapped in quotes because the install location can
                // contain spaces; it is built from the same registry Location value as the copies.
                ProcessStartInfo startInfo = new ProcessStartInfo(String.Format("\"{0}{1}\"", sSharePointDir, @"BIN\STSADM.EXE"));
                // Redirecting standard output requires UseShellExecute to be false, which is set
                // below before Start.
                startInfo.RedirectStandardOutput = true;
                // The feature path is relative to the FEATURES folder and names the Pelvevel
                // folder that the check created.
                startInfo.Arguments = @"-o installfeature -filename Pelvevel\feature.xml";
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                startInfo.UseShellExecute = false;
                Process procStsAdm = System.Diagnostics.Process.Start(startInfo);
                using (System.IO.StreamReader stsAdmOutputReader = procStsAdm.StandardOutput)
                {
                    // Waits at most 45000 ms, i.e. 45 seconds; the output is read only if the
                    // process has exited by then, otherwise the method returns 0 without it while
                    // STSADM keeps running.
                    procStsAdm.WaitForExit(45000);
                    if (procStsAdm.HasExited)
                    {
                        errExceptionMsg += stsAdmOutputReader.ReadToEnd();
                    }


                }
            }
            catch (Win32Exception w)
            {
                // Win32 error 2 is 'file not found' and 5 is 'access denied', the usual results
                // when STSADM is absent at that path or the account lacks rights.
                if (w.NativeErrorCode == 2)
                {
                    errExceptionMsg += w.Message + ". Check the path.";
                }
                else if (w.NativeErrorCode == 5)
                {
                    errExceptionMsg += w.Message + ". You do not have permission to execute this command";
                }
                else
                {
                    errExceptionMsg += String.Format("Error executing STSADM: {0}", w.Message);
                }
                // Only Win32Exception from Process.Start is handled; other exceptions reach the
                // caller.
                return -1;
            }

            return 0;
        }
        /// <summary>
        /// Appends the site groups of m_spWeb with their settings and member login names, then
        /// TotalGroups, then every role of m_spWeb with its permission mask, users and groups, then
        /// TotalRoles. Every nested list ends with its own Total tag, so a reader can walk indexes
        /// from 0 up to that total. On an exception the tags written so far stay in the builder and
        /// -1 is returned with the exception text.
        /// </summary>
        protected override int GetWebPermissions(ref System.String errExceptionMsg, ref System.Text.StringBuilder xmlDataString)
        {
            try
            {
                // SiteGroups covers the groups of the whole site collection, not only those used
                // on this web.
                SPGroupCollection sp2k7GroupCollection = m_spWeb.SiteGroups;
                System.Int32 numGroups = 0;
                foreach (SPGroup sp2k7Group in sp2k7GroupCollection)
                {
                    String sData = sp2k7Group.Description;
                    // Descriptions, names and login names are HTML-encoded; ids, flags and enum
                    // settings are written as plain ToString text.
                    xmlDataString.AppendFormat("<Group_{0}_Description>{1}</Group_{2}_Description>", numGroups, SPEncode.HtmlEncode(sData), numGroups);

                    xmlDataString.AppendFormat("<Group_{0}_ID>{1}</Group_{2}_ID>", numGroups, sp2k7Group.ID, numGroups);

                    sData = sp2k7Group.Name;
                    xmlDataString.AppendFormat("<Group_{0}_Name>{1}</Group_{2}_Name>", numGroups, SPEncode.HtmlEncode(sData), numGroups);

                    // The owner is either a group or a user; a group owner is stored by id, which
                    // refers to another Group_n_ID in this same output.
                    SPMember member = sp2k7Group.Owner;
                    SPGroup groupOwner = member as SPGroup;
                    if (groupOwner != null)
                    {
                        xmlDataString.AppendFormat("<Group_{0}_OwnerGroupID>{1}</Group_{2}_OwnerGroupID>", numGroups, groupOwner.ID, numGroups);
                    }
                    else
                    {
                        // A non-group owner is written through its ToString text under the
                        // separate tag OwnerUser.
                        xmlDataString.AppendFormat("<Group_{0}_OwnerUser>{1}</Group_{2}_OwnerUser>", numGroups, sp2k7Group.Owner.ToString(), numGroups);
                    }

                    xmlDataString.AppendFormat("<Group_{0}_AllowMembersEditMembership>{1}</Group_{2}_AllowMembersEditMembership>", numGroups, sp2k7Group.AllowMembersEditMembership, numGroups);
                    xmlDataString.AppendFormat("<Group_{0}_AllowRequestToJoinLeave>{1}</Group_{2}_AllowRequestToJoinLeave>", numGroups, sp2k7Group.AllowRequestToJoinLeave, numGroups);
                    xmlDataString.AppendFormat("<Group_{0}_AutoAcceptRequestToJoinLeave>{1}</Group_{2}_AutoAcceptRequestToJoinLeave>", numGroups, sp2k7Group.AutoAcceptRequestToJoinLeave, numGroups);
                    xmlDataString.AppendFormat("<Group_{0}_OnlyAllowMembersViewMembership>{1}</Group_{2}_OnlyAllowMembersViewMembership>", numGroups, sp2k7Group.OnlyAllowMembersViewMembership, numGroups);
                    xmlDataString.AppendFormat("<Group_{0}_RequestToJoinLeaveEmailSetting>{1}</Group_{2}_RequestToJoinLeaveEmailSetting>", numGroups, sp2k7Group.RequestToJoinLeaveEmailSetting, numGroups);

                    /////////////////////////////////////////////////////////////////////
                    // Retrieving Group users login name.
                    /////////////////////////////////////////////////////////////////////
                    System.Int32 userIndex = 0;
                    // userIndex restarts at 0 for each group; a group with two members gives
                    // Group_n_User_0_LoginName and Group_n_User_1_LoginName followed by
                    // Total_Group_n_Users 2.
                    SPUserCollection userCollection = sp2k7Group.Users;
                    foreach (SPUser sp2k7User in userCollection)
                    {
                        sData = sp2k7User.LoginName;
                        xmlDataString.AppendFormat("<Group_{0}_User_{1}_LoginName>{2}</Group_{3}_User_{4}_LoginName>",
                            numGroups, userIndex, SPEncode.HtmlEncode(sData), numGroups, userIndex);
                        userIndex++;
                    }

                    /////////////////////////////////////////////////////////////////////
                    // Tags the node with the current number of users.
                    /////////////////////////////////////////////////////////////////////
                    xmlDataString.AppendFormat("<Total_Group_{0}_Users>{1}</Total_Group_{2}_Users>", numGroups, userIndex, numGroups);
                    numGroups++;
                }
                // Written after the loop, so a failure inside it leaves no TotalGroups tag and no
                // role tags.
                xmlDataString.AppendFormat("<TotalGroups>{0}</TotalGroups>", numGroups);
                System.Int32 numRoles = 0;
                // Roles come from SPWeb.Roles; each role contributes its description, id, name,
                // permission mask, users and groups.
                SPRoleCollection roleCollection = m_spWeb.Roles;
                foreach (SPRole sp2k7Role in roleCollection)
                {
                    String sData = sp2k7Role.Description;
                    xmlDataString.AppendFormat("<Role_{0}_Description>{1}</Role_{2}_Description>", numRoles, SPEncode.HtmlEncode(sData), numRoles);

                    xmlDataString.AppendFormat("<Role_{0}_ID>{1}</Role_{2}_ID>", numRoles, sp2k7Role.ID, numRoles);

                    sData = sp2k7Role.Name;
                    xmlDataString.AppendFormat("<Role_{0}_Name>{1}</Role_{2}_Name>", numRoles, SPEncode.HtmlEncode(sData), numRoles);

                    xmlDataString.AppendFormat("<Role_{0}_PermissionMask>{1}</Role_{2}_PermissionMask>", numRoles, sp2k7Role.PermissionMask.ToString(), numRoles);

                    //-----------------------------------------------
                    //       Role Users
                    //-----------------------------------------------
                    System.Int32 iUserCount = 0;
                    // Users and groups of a role are counted separately, giving Total_Role_n_Users
                    // and Total_Role_n_Groups.
                    SPUserCollection sp2k7UserCollection = sp2k7Role.Users;
                    foreach (SPUser sp2k7User in sp2k7UserCollection)
                    {
                        ///////////////////////////////////////////////////////////////////
                        // Retrieving User login name...
                        ///////////////////////////////////////////////////////////////////
                        sData = sp2k7User.LoginName;
                        xmlDataString.AppendFormat("<Role_{0}_User_{1}_LoginName>{2}</Role_{3}_User_{4}_LoginName>",
                            numRoles, iUserCount, SPEncode.HtmlEncode(sData), numRoles, iUserCount);
                        iUserCount++;
                    }

                    /////////////////////////////////////////////////////////////////////
                    // Set the total number of users of role.
                    /////////////////////////////////////////////////////////////////////
                    xmlDataString.AppendFormat("<Total_Role_{0}_Users>{1}</Total_Role_{2}_Users>", numRoles, iUserCount, numRoles);

                    //-----------------------------------------------
                    //       Role Groups
                    //-----------------------------------------------
                    System.Int32 iGroupCount = 0;
                    SPGroupCollection sp2k7GroupCollection1 = sp2k7Role.Groups;
                    foreach (SPGroup sp2k7Group in sp2k7GroupCollection1)
                    {
                        ////////////////////////////////////////////////////////////////////
                        // Retrieving Group name under a role..
                        ////////////////////////////////////////////////////////////////////
                        sData = sp2k7Group.Name;
                        xmlDataString.AppendFormat("<Role_{0}_Group_{1}_Name>{2}</Role_{3}_Group_{4}_Name>",
                            numRoles, iGroupCount, SPEncode.HtmlEncode(sData), numRoles, iGroupCount);
                        iGroupCount++;

                    }
                    ///////////////////////////////////////////////////////////////////////
                    // Set the total number of group under a role
                    ///////////////////////////////////////////////////////////////////////
                    xmlDataString.AppendFormat("<Total_Role_{0}_Groups>{1}</Total_Role_{2}_Groups>", numRoles, iGroupCount, numRoles);

                    numRoles++;
                }

                ////////////////////////////////////////////////////
                // Set the Total number of Roll(s).
                ////////////////////////////////////////////////////
                xmlDataString.AppendFormat("<TotalRoles>{0}</TotalRoles>", numRoles);
            }
            catch (System.Exception e)
            {
                errExceptionMsg = e.ToString();
                return -1;
            }
            return 0;
        }


        /// <summary>
        /// Appends alerts of the list's parent web, filtered by alertType, as ListAlert_n_ or
        /// DocAlert_n_ tags followed by TotalListAlerts or TotalDocAlerts. TYPE_FOR_LISTALERTS
        /// keeps list alerts whose list title matches this list ignoring case; 1001 keeps item
        /// alerts on the file m_spFile; any other value keeps every alert under DocAlert names. A
        /// total tag is written on every path: 0 when m_bBackupAlerts is off, and the count so far,
        /// with -1 returned, after a failure.
        /// </summary>
        protected override int GetAlerts(ref System.String errExceptionMsg, ref System.String xmlDataString, Microsoft.SharePoint.SPList list, System.Int32 listType, System.Int32 alertType)
        {
            System.Int32 numAlerts = 0;
            // Level-4 debug trace through the shared EvEventLogger instance.
            EvEventLogger.Instance.DebugLvl(4, "GetAlerts", "Backing up Alerts..");
            if (m_bBackupAlerts)
            {
                try
                {
                    //-------------------------------------------
                    //       Document Alert General Properties
                    //-------------------------------------------
                    SPAlertCollection alertCollection = list.ParentWeb.Alerts;
                    // All alerts of the parent web are scanned on every call and filtered here, so
                    // the cost grows with the web's alert count rather than the list's.
                    foreach (SPAlert alert in alertCollection)
                    {
                        SPAlert sp2k7Alert = alert;
                        String sData = "";
                        if (alertType == Constants.TYPE_FOR_LISTALERTS) // list alert
                        {
                            if (sp2k7Alert.AlertType != SPAlertType.List)
                            {
                                continue;
                            }
                            else
                            {
                                // Titles are compared lower-cased, so alerts on two lists whose
                                // titles differ only in case count for either list.
                                if (alert.List.Title.ToLower() != list.Title.ToLower())
                                    continue;
                            }
                        }
                        else
                        {
                            if (alertType == 1001) // Doc Alert
                            {
                                // Item alerts are matched by file URL against m_spFile, so
                                // m_spFile must be set for this alert type; alerts on items
                                // without a file are skipped by the null check before the
                                // comparison.
                                if (sp2k7Alert.AlertType != SPAlertType.Item || alert.Item.File == null || alert.Item.File.Url != m_spFile.Url)
                                {
                                    continue;
                                }
                            }
                        }
                        // Each property below writes the same tag with a ListAlert or DocAlert
                        // prefix chosen by alertType.
                        if (alertType == Constants.TYPE_FOR_LISTALERTS)
                        {
                            sData = String.Format("<ListAlert_{0}_Type>{1}</ListAlert_{2}_Type>", numAlerts, sp2k7Alert.AlertType.ToString(), numAlerts);
                        }
                        else
                        {
                            sData = String.Format("<DocAlert_{0}_Type>{1}</DocAlert_{2}_Type>", numAlerts, sp2k7Alert.AlertType.ToString(), numAlerts);
                        }
                        xmlDataString = xmlDataString + sData;
                        if (alertType == Constants.TYPE_FOR_LISTALERTS)
                        {
                            sData = String.Format("<ListAlert_{0}_Title>{1}</ListAlert_{2}_Title>", numAlerts, SPEncode.HtmlEncode(sp2k7Alert.Title), numAlerts);
                        }
                        else
                        {
                            sData = String.Format("<DocAlert_{0}_Title>{1}</DocAlert_{2}_Title>", numAlerts, SPEncode.HtmlEncode(sp2k7Alert.Title), numAlerts);
                        }
                        xmlDataString = xmlDataString + sData;
                        if (alertType == Constants.TYPE_FOR_LISTALERTS)
                        {
                            sData = String.Format("<ListAlert_{0}_Frequency>{1}</ListAlert_{2}_Frequency>", numAlerts, sp2k7Alert.AlertFrequency.ToString(), numAlerts);
                        }
                        else
                        {
                            sData = String.Format("<DocAlert_{0}_Frequency>{1}</DocAlert_{2}_Frequency>", numAlerts, sp2k7Alert.AlertFrequency.ToString(), numAlerts);
                        }
                        xmlDataString = xmlDataString + sData;
                        if (alertType == Constants.TYPE_FOR_LISTALERTS)
                        {
                            sData = String.Format("<ListAlert_{0}_EventType>{1}</ListAlert_{2}_EventType>", numAlerts, sp2k7Alert.EventType.ToString(), numAlerts);
                        }
                        else
                        {
                            sData = String.Format("<DocAlert_{0}_EventType>{1}</DocAlert_{2}_EventType>", numAlerts, sp2k7Alert.EventType.ToString(), numAlerts);
                        }
                        xmlDataString = xmlDataString + sData;
                        if (alertType == Constants.TYPE_FOR_LISTALERTS)
                        {
                            // Login name and template name are HTML-encoded; type, frequency,
                            // event type and status are written as enum names.
                            sData = String.Format("<ListAlert_{0}_LoginName>{1}</ListAlert_{2}_LoginName>", numAlerts, SPEncode.HtmlEncode(sp2k7Alert.User.LoginName), numAlerts);
                        }
                        else
                        {
                            sData = String.Format("<DocAlert_{0}_LoginName>{1}</DocAlert_{2}_LoginName>", numAlerts, SPEncode.HtmlEncode(sp2k7Alert.User.LoginName), numAlerts);
                        }
                        xmlDataString = xmlDataString + sData;
                        if (alertType == Constants.TYPE_FOR_LISTALERTS)
                        {
                            sData = String.Format("<ListAlert_{0}_TemplateName>{1}</ListAlert_{2}_TemplateName>", numAlerts, SPEncode.HtmlEncode(sp2k7Alert.AlertTemplateName.ToString()), numAlerts);
                        }
                        else
                        {
                            sData = String.Format("<DocAlert_{0}_TemplateName>{1}</DocAlert_{2}_TemplateName>", numAlerts, SPEncode.HtmlEncode(sp2k7Alert.AlertTemplateName.ToString()), numAlerts);
                        }
                        xmlDataString = xmlDataString + sData;
                        if (alertType == Constants.TYPE_FOR_LISTALERTS)
                        {
                            sData = String.Format("<ListAlert_{0}_AlertStatus>{1}</ListAlert_{2}_AlertStatus>", numAlerts, sp2k7Alert.Status.ToString(), numAlerts);
                        }
                        else
                        {
                            sData = String.Format("<DocAlert_{0}_AlertStatus>{1}</DocAlert_{2}_AlertStatus>", numAlerts, sp2k7Alert.Status.ToString(), numAlerts);
                        }
                        xmlDataString = xmlDataString + sData;
                        // Only AlertTime is guarded; if reading it throws, just that tag is absent
                        // for this alert.
                        try
                        {
                            if (alertType == Constants.TYPE_FOR_LISTALERTS)
                            {
                                sData = String.Format("<ListAlert_{0}_AlertTime>{1}</ListAlert_{2}_AlertTime>", numAlerts, sp2k7Alert.AlertTime.ToLocalTime(), numAlerts);
                            }
                            else
                            {
                                sData = String.Format("<DocAlert_{0}_AlertTime>{1}</DocAlert_{2}_AlertTime>", numAlerts, sp2k7Alert.AlertTime.ToLocalTime(), numAlerts);
                            }
                            xmlDataString = xmlDataString + sData;
                        }
                        catch
                        {
                        }
                        if (alertType == Constants.TYPE_FOR_LISTALERTS)
                        {
                            // EventIndex is written for list alerts only. A property key absent
                            // from Properties makes ToString throw, here or at filterindex, which
                            // ends the whole method through the outer catch.
                            sData = String.Format("<ListAlert_{0}_EventIndex>{1}</ListAlert_{2}_EventIndex>", numAlerts,
                                sp2k7Alert.Properties["eventtypeindex"].ToString(), numAlerts);
                            xmlDataString = xmlDataString + sData;
                        }
                        if (alertType == Constants.TYPE_FOR_LISTALERTS)
                        {
                            sData = String.Format("<ListAlert_{0}_FIndex>{1}</ListAlert_{2}_FIndex>", numAlerts, sp2k7Alert.Properties["filterindex"].ToString(), numAlerts);
                        }
                        else
                        {
                            sData = String.Format("<DocAlert_{0}_FIndex>{1}</DocAlert_{2}_FIndex>", numAlerts, sp2k7Alert.Properties["filterindex"].ToString(), numAlerts);
                        }
                        xmlDataString = xmlDataString + sData;
                        // Counts only alerts that passed the filter, so indexes run without gaps
                        // from 0.
                        numAlerts++;
                    }

                    if (alertType == Constants.TYPE_FOR_LISTALERTS)
                    {
                        xmlDataString = xmlDataString + String.Format("<TotalListAlerts>{0}</TotalListAlerts>", numAlerts);
                    }
                    else
                    {
                        xmlDataString = xmlDataString + String.Format("<TotalDocAlerts>{0}</TotalDocAlerts>", numAlerts);
                    }
                }
                catch (System.Exception)
                {
                    if (alertType == Constants.TYPE_FOR_LISTALERTS)
                    {
                        xmlDataString = xmlDataString + String.Format("<TotalListAlerts>{0}</TotalListAlerts>", numAlerts);
                    }
                    else
                    {
                        xmlDataString = xmlDataString + String.Format("<TotalDocAlerts>{0}</TotalDocAlerts>", numAlerts);
                    }
                    // The total has already been appended with the number of alerts written before
                    // the failure.
                    return -1;
                }
            }
            else
            {
                if (alertType == Constants.TYPE_FOR_LISTALERTS)
                {
                    xmlDataString = xmlDataString + String.Format("<TotalListAlerts>{0}</TotalListAlerts>", numAlerts);
                }
                else
                {
                    xmlDataString = xmlDataString + String.Format("<TotalDocAlerts>{0}</TotalDocAlerts>", numAlerts);
                }
            }
            return 0;
        }

        /// <summary>
        /// Builds the top-level folder list of a web: one GetFolderPathCombo entry per list, or per
        /// document library when m_bIsDM is set, skipping lists FilterList rejects, plus the entry
        /// WebMetaDataFiles outside DM mode, then sorts. There is no try, so an exception while
        /// opening or enumerating reaches the caller; otherwise 0 is returned.
        /// </summary>
        protected override int GetAllFoldersForWeb(String sVirtualServerUrl, String sWebURL, bool bGetAreaListingFolder, ref System.String errExceptionMsg, ref System.Collections.ArrayList arrFolders)
        {
            // The site and web opened from sWebURL are disposed when the using blocks end, also
            // when the loop throws.
            using (Microsoft.SharePoint.SPSite site = new SPSite(sWebURL))
            {
                using (Microsoft.SharePoint.SPWeb web = site.OpenWeb())
                {
                    /////////////////////////////////////////////////////
                    // Getting ListTemplates to filter.
                    /////////////////////////////////////////////////////
                    web.Lists.IncludeRootFolder = true;
                    foreach (Microsoft.SharePoint.SPList sp2k7List in web.Lists)
                    {
                        // m_bIsDM limits the tree to document libraries; it also suppresses
                        // WebMetaDataFiles and, in GetSubFoldersForLists, every sub-folder.
                        if (m_bIsDM)
                        {
                            if (sp2k7List.BaseType != SPBaseType.DocumentLibrary)
                                continue;
                        }


                        if (FilterList(sp2k7List))
                            continue;

                        // GetFolderPathCombo is called twice, once for the duplicate check and
                        // once to add; both calls have to return the same text for the check to
                        // hold.
                        if (!arrFolders.Contains(GetFolderPathCombo(sp2k7List)))
                        {
                            arrFolders.Add(GetFolderPathCombo(sp2k7List));
                        }
                    }

                    // Added once, also when the caller's list already contains entries.
                    if (!m_bIsDM && !arrFolders.Contains("WebMetaDataFiles"))
                        arrFolders.Add("WebMetaDataFiles");

                    // The default string comparison decides the order, so WebMetaDataFiles lands
                    // among the list entries rather than at the end.
                    arrFolders.Sort();
                }
            }
            return 0;
        }

        /// <summary>
        /// Adds the names of the direct sub-folders of the folder addressed by sFolderPath, a
        /// backslash-separated path whose first segment identifies the list. At list level it also
        /// adds the entry '~Views' and then lists only folders that are folder items directly below
        /// the root. DM mode, catalog galleries, discussion boards and '~Views' paths add nothing
        /// further; -1 means a path segment was not found.
        /// </summary>
        protected override int GetSubFoldersForLists(Microsoft.SharePoint.SPWeb web, String sFolderPath, ref System.String errExceptionMsg, ref System.Collections.ArrayList arrFolders)
        {
            if (m_bIsDM)
                return 0;

            //
            // determine if there are sub-folders
            // for documents
            //
            String sLib = "";
            bool bOldStyleDocumentLibraryHack = false;

            // Position of the first backslash; -1 means the path names a list itself, e.g. 'Docs',
            // while 'Docs\A' addresses folder A of that list.
            int iFirst = sFolderPath.IndexOf("\\");
            if (iFirst > -1)
            {
                // child, check library
                if (sFolderPath.Substring(iFirst + 1) == "~Views")
                    return 0;
                // For 'Docs\A\B' sLib becomes 'Docs'; a path like 'Docs\~Views' has already
                // returned above.
                sLib = sFolderPath.Substring(0, iFirst);
            }
            else
            {
                sLib = sFolderPath;
            }

            Microsoft.SharePoint.SPList list = null;
            try
            {
                // The first segment is decoded by GetFolderNameOrTitleFromPath as a title first;
                // if web.Lists throws for that title it is tried as a name, and a failure there
                // reaches the caller.
                list = web.Lists[GetFolderNameOrTitleFromPath(sLib, (int)FOLDERTITLEORNAME.FOLDER_TITLE)];
            }
            catch
            {
                list = web.Lists[GetFolderNameOrTitleFromPath(sLib, (int)FOLDERTITLEORNAME.FOLDER_NAME)];
            }

            // no sub-folders for some lib types
            if (list.BaseTemplate == SPListTemplateType.ListTemplateCatalog ||
                list.BaseTemplate == SPListTemplateType.WebPartCatalog ||
                list.BaseTemplate == SPListTemplateType.WebTemplateCatalog ||
                list.BaseTemplate == SPListTemplateType.SolutionCatalog ||
                list.BaseTemplate == SPListTemplateType.ThemeCatalog)
                return 0;

            // Outside the master page gallery, a list-level path (no backslash) gets the entry
            // '~Views' and switches to the root-only filter below; the catalogs handled just above
            // never reach this point.
            if (list.BaseTemplate != SPListTemplateType.MasterPageCatalog)
            {
                int iFind = sFolderPath.LastIndexOf("\\");
                if (iFind < 0)
                {
                    arrFolders.Add("~Views");
                    bOldStyleDocumentLibraryHack = true;
                }
            }

            // Discussion boards return after '~Views' has been added, so their folders are never
            // listed.
            if (list.BaseTemplate == SPListTemplateType.DiscussionBoard)
                return 0;
            SPFolder spRootFolder = list.RootFolder;
            char[] findChar = new char[1];
            findChar[0] = System.Convert.ToChar("\\");
            // Split on backslash; index 0 is the list, so the walk starts at index 1. For a
            // list-level path arr has one element and GetCorrespondingFolder leaves currentFolder
            // at the root.
            String[] arr = sFolderPath.Split(findChar);
            SPFolder currentFolder = spRootFolder;
            if (!GetCorrespondingFolder(arr, 1, spRootFolder, ref currentFolder))
            {
                // A segment that does not exist under its parent ends the call with -1; only a
                // '~Views' entry added above remains.
                return -1;
            }
            // actual sub-folders
            Hashtable hashList = new Hashtable();
            if (bOldStyleDocumentLibraryHack)
            {
                // old style document library, only folders directly under the root folder
                SPListItemCollection listItems = list.Folders;
                // list.Folders returns folder items from every depth, so only those whose parent
                // folder has the root folder's name are kept.
                foreach (SPListItem li in listItems)
                {
                    if (li.Folder.ParentFolder.Name.CompareTo(spRootFolder.Name) == 0)
                    {
                        // Names are stored as both key and value; only ContainsKey is used later.
                        hashList.Add(li.Name, li.Name);
                    }
                }
            }
            // sub-folders are children this folder
            SPFolderCollection subFolderNodes = currentFolder.SubFolders;
            foreach (SPFolder child in subFolderNodes)
            {
                // The Forms folder, which holds the list's form and view pages, is never reported
                // as a sub-folder.
                if (child.Name == "Forms")
                    continue;


                // Below list level every child qualifies; at list level only children also found
                // among the list's folder items are added.
                if (bOldStyleDocumentLibraryHack == false || hashList.ContainsKey(child.Name))
                {
                    if (!arrFolders.Contains(child.Name))
                    {
                        // Names already in arrFolders are skipped, compared case-sensitively.
                        arrFolders.Add(child.Name);
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Walks arrPath from index iLevel down the folder tree starting at parentFolder, one
        /// segment per recursion, and stores the final folder in childFolder. Returns true when
        /// every segment is found; when iLevel is already past the end it returns true without
        /// touching childFolder, so the caller's preset value stands. Example: ['Docs','A','B']
        /// from level 1 finds A under the root, recurses, finds B under A and sets childFolder to
        /// B.
        /// </summary>
        protected bool GetCorrespondingFolder(String[] arrPath, int iLevel, SPFolder parentFolder, ref SPFolder childFolder)
        {
            bool found = false;
            SPFolder spFolder = null;
            if (iLevel >= arrPath.Length)
            {
                return true;
            }
            String szFolder = arrPath[iLevel];

            SPFolderCollection subFolderNodes = parentFolder.SubFolders;

            foreach (SPFolder child in subFolderNodes)
            {
                // CompareTo is case-sensitive, so segment 'a' does not match a folder named 'A';
                // the first child with an equal name is taken.
                if (child.Name.CompareTo(szFolder) == 0)
                {
                    found = true;
                    spFolder = child;
                    break;
                }
            }

            if (!found)
            {
                // A segment that is not found fails the whole walk and leaves childFolder as it
                // was.
                return false;
            }

            // Last segment reached: this folder is the one the path addresses.
            if (iLevel + 1 >= arrPath.Length)
            {
                childFolder = spFolder;
                return true;
            }
            else
            {
                return GetCorrespondingFolder(arrPath, iLevel + 1, spFolder, ref childFolder);
            }
        }
        /// <summary>
        /// Reads the property directly; the ref parameter is only read, never reassigned.
        /// </summary>
        protected override bool IsListHasUniqueRoleAssignments(ref Microsoft.SharePoint.SPList list)
        {
            return list.HasUniqueRoleAssignments;
        }

        /// <summary>
        /// ForceCheckout is read without a try, so an exception from SharePoint reaches the caller.
        /// </summary>
        protected override bool IsDocLibEnabledForceCheckout(ref Microsoft.SharePoint.SPList list)
        {
            return list.ForceCheckout;
        }
        /// <summary>
        /// A null spFile, or one that IsUnderFormsFolder places under the Forms folder, returns 0
        /// and leaves sPermissionString as the caller passed it; any other file goes to the item
        /// overload below.
        /// </summary>
        protected override int GetPermissions(ref System.String errExceptionMsg, Microsoft.SharePoint.SPListItem item, Microsoft.SharePoint.SPFile spFile, ref System.String sPermissionString)
        {
            //////////////////////////////////////////////////////////////////////////
            // For 2007, we do not backup the folder permissions in forms
            //////////////////////////////////////////////////////////////////////////
            if (null == spFile || IsUnderFormsFolder(spFile))
                return 0;
            //////////////////////////////////////////////////////////////////////////

            return GetPermissions(ref errExceptionMsg, item, ref sPermissionString);
        }
        /// <summary>
        /// Serialises the item's role assignments as XML: a Permissions root with one
        /// SPRoleAssignment element per member (attribute Name) and one SPRoleDefinition child per
        /// bound role definition, with Name, BasePermissions and Description attributes. Exceptions
        /// while reading assignments are swallowed, so the result can be an empty root or a partial
        /// tree; the method always returns 0 and overwrites sPermissionString.
        /// </summary>
        protected override int GetPermissions(ref System.String errExceptionMsg, Microsoft.SharePoint.SPListItem item, ref System.String sPermissionString)
        {
            System.Xml.XmlDocument permissionDoc = new System.Xml.XmlDocument();
            System.Xml.XmlElement rootNode = permissionDoc.CreateElement("Permissions");
            permissionDoc.AppendChild(rootNode);

            try
            {
                Microsoft.SharePoint.SPRoleAssignmentCollection roleAssignmentCollection = item.RoleAssignments;
                foreach (Microsoft.SharePoint.SPRoleAssignment spRoleAssignment in roleAssignmentCollection)
                {
                    System.Xml.XmlNode roleAssignmentNode = permissionDoc.CreateNode(System.Xml.XmlNodeType.Element, "SPRoleAssignment", "");
                    rootNode.AppendChild(roleAssignmentNode);

                    System.Xml.XmlNode nameNode = permissionDoc.CreateNode(System.Xml.XmlNodeType.Attribute, "Name", "");
                    // Member names, role names and descriptions pass through HtmlEncode before
                    // being set as attribute values.
                    nameNode.Value = SPEncode.HtmlEncode(spRoleAssignment.Member.Name);
                    roleAssignmentNode.Attributes.SetNamedItem(nameNode);

                    Microsoft.SharePoint.SPRoleDefinitionBindingCollection roleDefintionsCollection = spRoleAssignment.RoleDefinitionBindings;
                    foreach (Microsoft.SharePoint.SPRoleDefinition roleDef in roleDefintionsCollection)
                    {
                        System.Xml.XmlNode roleDefNode = permissionDoc.CreateNode(System.Xml.XmlNodeType.Element, "SPRoleDefinition", "");
                        roleAssignmentNode.AppendChild(roleDefNode);

                        System.Xml.XmlNode roleDefNameNode = permissionDoc.CreateNode(System.Xml.XmlNodeType.Attribute, "Name", "");
                        roleDefNameNode.Value = SPEncode.HtmlEncode(roleDef.Name);
                        roleDefNode.Attributes.SetNamedItem(roleDefNameNode);

                        System.Xml.XmlNode basePermNode = permissionDoc.CreateNode(System.Xml.XmlNodeType.Attribute, "BasePermissions", "");
                        // BasePermissions is a 64-bit flags enum; casting to UInt64 writes it as
                        // one decimal number that keeps every bit regardless of member names.
                        UInt64 iBasePerm = (UInt64)roleDef.BasePermissions;
                        basePermNode.Value = iBasePerm.ToString();
                        roleDefNode.Attributes.SetNamedItem(basePermNode);

                        System.Xml.XmlNode roleDefDescNode = permissionDoc.CreateNode(System.Xml.XmlNodeType.Attribute, "Description", "");
                        roleDefDescNode.Value = SPEncode.HtmlEncode(roleDef.Description);
                        roleDefNode.Attributes.SetNamedItem(roleDefDescNode);
                    }
                }

            }
            catch (System.Exception)
            {
                // ignore, file may not be uniquely permissioned
            }

            // No XML declaration is written because the document holds none; with no assignments
            // the output is just '<Permissions />'.
            System.IO.StringWriter sw = new System.IO.StringWriter();
            System.Xml.XmlTextWriter tx = new System.Xml.XmlTextWriter(sw);
            permissionDoc.WriteTo(tx);
            sPermissionString = sw.ToString();
            return 0;
        }


        /// <summary>
        /// Same XML layout as the item overload, with root Permissions_List, followed by two tags
        /// appended after the root element: HasUniqueRoleAssignments and AnonymousPermMask64. Each
        /// is read in its own try and left out, with a level-1 log entry, when reading fails; the
        /// method always returns 0.
        /// </summary>
        protected override int GetPermissions(ref System.String errExceptionMsg, Microsoft.SharePoint.SPList list, ref System.String sPermissionString)
        {
            System.Xml.XmlDocument permissionDoc = new System.Xml.XmlDocument();
            System.Xml.XmlElement rootNode = permissionDoc.CreateElement("Permissions_List");
            permissionDoc.AppendChild(rootNode);

            try
            {
                Microsoft.SharePoint.SPRoleAssignmentCollection roleAssignmentCollection = list.RoleAssignments;
                foreach (Microsoft.SharePoint.SPRoleAssignment spRoleAssignment in roleAssignmentCollection)
                {
                    System.Xml.XmlNode roleAssignmentNode = permissionDoc.CreateNode(System.Xml.XmlNodeType.Element, "SPRoleAssignment", "");
                    rootNode.AppendChild(roleAssignmentNode);

                    System.Xml.XmlNode nameNode = permissionDoc.CreateNode(System.Xml.XmlNodeType.Attribute, "Name", "");
                    nameNode.Value = SPEncode.HtmlEncode(spRoleAssignment.Member.Name);
                    roleAssignmentNode.Attributes.SetNamedItem(nameNode);

                    Microsoft.SharePoint.SPRoleDefinitionBindingCollection roleDefintionsCollection = spRoleAssignment.RoleDefinitionBindings;
                    foreach (Microsoft.SharePoint.SPRoleDefinition roleDef in roleDefintionsCollection)
                    {
                        System.Xml.XmlNode roleDefNode = permissionDoc.CreateNode(System.Xml.XmlNodeType.Element, "SPRoleDefinition", "");
                        roleAssignmentNode.AppendChild(roleDefNode);

                        System.Xml.XmlNode roleDefNameNode = permissionDoc.CreateNode(System.Xml.XmlNodeType.Attribute, "Name", "");
                        roleDefNameNode.Value = SPEncode.HtmlEncode(roleDef.Name);
                        roleDefNode.Attributes.SetNamedItem(roleDefNameNode);

                        System.Xml.XmlNode basePermNode = permissionDoc.CreateNode(System.Xml.XmlNodeType.Attribute, "BasePermissions", "");
                        UInt64 iBasePerm = (UInt64)roleDef.BasePermissions;
                        basePermNode.Value = iBasePerm.ToString();
                        roleDefNode.Attributes.SetNamedItem(basePermNode);

                        System.Xml.XmlNode roleDefDescNode = permissionDoc.CreateNode(System.Xml.XmlNodeType.Attribute, "Description", "");
                        roleDefDescNode.Value = SPEncode.HtmlEncode(roleDef.Description);
                        roleDefNode.Attributes.SetNamedItem(roleDefDescNode);
                    }
                }

            }
            catch
            {
                // ignore, file may not be uniquely permissioned
            }

            System.IO.StringWriter sw = new System.IO.StringWriter();
            System.Xml.XmlTextWriter tx = new System.Xml.XmlTextWriter(sw);
            permissionDoc.WriteTo(tx);
            sPermissionString = sw.ToString();
            try
            {
                // Goes through the virtual IsListHasUniqueRoleAssignments, so a subclass decides
                // how this flag is read.
                sPermissionString = sPermissionString + "<HasUniqueRoleAssignments>" + IsListHasUniqueRoleAssignments(ref list).ToString() + "</HasUniqueRoleAssignments>";
            }
            catch (System.Exception e)
            {
                EvEventLogger.Instance.DebugLvl(1, "GetPermissions", String.Format("Failed to get if list {0} has unique permission..", list.Title));
                EvEventLogger.Instance.DebugLvl(1, "GetPermissions", e.Message + "\n" + e.StackTrace);
                // ignore, file may not be uniquely permissioned
            }

            try
            {
                // Cast to Int64, so a mask with the highest bit set prints as a negative number; a
                // mask with all 64 bits set prints -1.
                sPermissionString = sPermissionString + "<AnonymousPermMask64>" + ((Int64)list.AnonymousPermMask64).ToString() + "</AnonymousPermMask64>";
            }
            catch (System.Exception e)
            {
                EvEventLogger.Instance.DebugLvl(1, "GetPermissions", String.Format("Failed to get anonymous permission mask for list {0}.", list.Title));
                EvEventLogger.Instance.DebugLvl(1, "GetPermissions", e.Message + "\n" + e.StackTrace);
                // ignore, file may not be uniquely permissioned
            }
            return 0;
        }
        /// <summary>
        /// The number written into SPVersion tags of item and version metadata; this class always
        /// reports 3.
        /// </summary>
        protected override System.Int32 GetSPVersion()
        {
            return 3;
        }

        /// <summary>
        /// UIVersionLabel is the user-visible label such as '2.1', not the internal version id.
        /// </summary>
        protected override String GetVersionString(Microsoft.SharePoint.SPFile file)
        {
            return file.UIVersionLabel;
        }
        protected override String GetVersionString(Microsoft.SharePoint.SPFileVersion file)
        {
            return file.VersionLabel;
        }


        /// <summary>
        /// Finds the folder item of parentList whose URL ends with the sub-path in
        /// sFolderPathCombo, ignoring the first segment (the list identifier), and stores it in
        /// folder. Backslash and slash both separate segments. A one-segment path returns 0 and
        /// leaves folder untouched; when no folder item matches, -1 is returned.
        /// </summary>
        protected int GetListFolder(ref String errExceptionMsg, SPList parentList, String sFolderPathCombo, ref SPFolder folder)
        {
            char[] charSep = new char[2];
            charSep[0] = '\\';
            charSep[1] = '/';

            String[] arrFullPath = sFolderPathCombo.Split(charSep);
            if (arrFullPath.Length <= 1)
            {
                return 0;
            }

            foreach (SPListItem item in parentList.Folders)
            {
                String[] currentPath = item.Folder.Url.Split(charSep);

                // Segments are compared from the end backwards. Combo 'Docs\A\B' against URL
                // 'Shared Documents/A/B' matches B and A, then stops at 'Docs' versus 'Shared
                // Documents' with iSubFolderPath at 0, which counts as a match.
                int ifullPath = currentPath.Length - 1;
                int iSubFolderPath = arrFullPath.Length - 1;
                while (iSubFolderPath >= 0 && ifullPath >= 0)
                {
                    if (currentPath[ifullPath].CompareTo(arrFullPath[iSubFolderPath]) != 0)
                        break;
                    iSubFolderPath--;
                    ifullPath--;
                }
                // iSubFolderPath 0 means every segment except the first matched; the first folder
                // in list.Folders order whose URL ends this way is returned, even one sitting
                // deeper than the requested path.
                if (iSubFolderPath <= 0)
                {
                    folder = item.Folder;
                    return 0;
                }
            }
            return -1;
        }

        ////////////////////////////////////////////////////////////////////////////
        // This method was migrated to C#. This method backs up the items of the 
        // given document library.
        ////////////////////////////////////////////////////////////////////////////
        protected override int GetFilesInList(ref String errExceptionMsg, ref String filename, String sWebUrl, String sFolderPathCombo)
        {

            // Writes one line per item, or per version when versions are backed up, of the list
            // folder named by sFolderPathCombo to the file filename. Each line is
            // '<name><sep><version><sep><UniqueId>', with sep being
            // m_asciiSepFileNameVersionString and version a label or -1; GetTimeInfoForListItem
            // later splits lines on that separator, so the three-part layout must be kept.
            // Backslash and slash both separate path segments.
            System.Char[] charSep = new System.Char[2];
            charSep[0] = System.Convert.ToChar("\\");
            charSep[1] = System.Convert.ToChar("/");

            // Lines are collected in memory and written only after the site and web are closed.
            System.Collections.ArrayList arrayListOfItems = new System.Collections.ArrayList();
            ////////////////////////////////////////////////////////////////
            // Checking the sub folder information.
            ////////////////////////////////////////////////////////////////
            String[] arrFullPath = sFolderPathCombo.Split(charSep);
            // Set from GetListFolder or to the root folder below; the folder filters in the switch
            // compare against its Url.
            SPFolder correspondingSubFolder = null;
            int ret = 0;
            bool bIsVersioning = false;

            ////////////////////////////////////////////////////////////////
            // Opening the destination site.
            ////////////////////////////////////////////////////////////////
            using (SPSite site = new Microsoft.SharePoint.SPSite(sWebUrl))
            {
                using (SPWeb web = site.OpenWeb())
                {
                    SPList list = null;
                    try
                    {
                        // Same title-then-name lookup as GetSubFoldersForLists; a failure of the
                        // name lookup reaches the caller.
                        list = web.Lists[GetFolderNameOrTitleFromPath(arrFullPath[0], (int)FOLDERTITLEORNAME.FOLDER_TITLE)];
                    }
                    catch
                    {
                        list = web.Lists[GetFolderNameOrTitleFromPath(arrFullPath[0], (int)FOLDERTITLEORNAME.FOLDER_NAME)];
                    }

                    if (arrFullPath.Length > 1)
                    {
                        // ret becomes -1 when no folder item ends with the requested path, which
                        // ends the method before the output file is created.
                        ret = GetListFolder(ref errExceptionMsg, list, sFolderPathCombo, ref correspondingSubFolder);
                    }
                    else
                    {
                        correspondingSubFolder = list.RootFolder;
                    }

                    if (ret == -1)
                    {
                        return -1;
                    }

                    String extraInfo = "";
                    // Versions are listed only when the list has versioning on and
                    // m_bBackupAllVersions is set; otherwise every item gets the version text -1.
                    bIsVersioning = list.EnableVersioning && m_bBackupAllVersions;

                    ////////////////////////////////////////////////////////////////
                    // For discussion boards, the folders are backed up too.
                    ////////////////////////////////////////////////////////////////
                    if (SPListTemplateType.DiscussionBoard == list.BaseTemplate)
                    {
                        // get folders only
                        foreach (SPListItem listItem in list.Folders)
                        {
                            ////////////////////////////////////////////////////////////////
                            // Create an indentifier for subfolders.
                            ////////////////////////////////////////////////////////////////
                            extraInfo = String.Format("{0}:{1}", listItem.Name.Trim(), listItem.ID);
                            // Discussion board folders each get their own line, such as
                            // 'Topic:7<sep>-1<sep><guid>', with the trimmed folder name and its
                            // item id before the first separator.
                            String line = String.Format("{0}{1}-1{2}{3}", extraInfo, m_asciiSepFileNameVersionString, m_asciiSepFileNameVersionString, listItem.UniqueId.ToString());
                            arrayListOfItems.Add(line);
                        }
                    }

                    ///////////////////////////////////////////////////////////////
                    // If the object is query, create the query to backup the 
                    // items.
                    ///////////////////////////////////////////////////////////////
                    SPListItemCollection spItems = null;
                    // Lists that hold data for several meeting instances are read through an
                    // SPQuery with MeetingInstanceId -2 instead of list.Items.
                    if (list.MultipleDataList)
                    {
                        SPQuery query = new Microsoft.SharePoint.SPQuery();
                        query.MeetingInstanceId = -2;
                        spItems = list.GetItems(query);
                    }
                    else
                    {
                        spItems = list.Items;
                    }

                    foreach (SPListItem item in spItems)
                    {
                        int iID = item.ID;
                        String sID = iID.ToString();

                        // extraInfo, the name part of the line, depends on the template; cases
                        // that use continue skip the item entirely, because continue inside a
                        // switch applies to the enclosing foreach.
                        switch (list.BaseTemplate)
                        {
                            case Microsoft.SharePoint.SPListTemplateType.Survey:
                                extraInfo = item.DisplayName;
                                break;
                            case Microsoft.SharePoint.SPListTemplateType.DiscussionBoard:
                                extraInfo = String.Format("{0}:{1}", item.DisplayName, item.ID);
                                break;
                            case Microsoft.SharePoint.SPListTemplateType.Links:
                            case Microsoft.SharePoint.SPListTemplateType.MasterPageCatalog:
                                // get the URL
                                String sUrl = item.Url;
                                int iSep = sUrl.LastIndexOf('/');
                                String sFolderPath = sUrl.Substring(0, iSep);
                                // Only items stored directly in the requested folder are kept: for
                                // item.Url 'Lists/Links/A/1_.000' the part 'Lists/Links/A' must
                                // equal correspondingSubFolder.Url.
                                if (sFolderPath.CompareTo(correspondingSubFolder.Url) != 0)
                                    continue;

                                extraInfo = item.Name;
                                if (extraInfo == null || extraInfo.Length == 0)
                                {
                                    // An empty name falls back to the item's UniqueId text.
                                    extraInfo = item.UniqueId.ToString();
                                }
                                break;
                            case Microsoft.SharePoint.SPListTemplateType.WebTemplateCatalog:
                            case Microsoft.SharePoint.SPListTemplateType.WebPartCatalog:
                            case Microsoft.SharePoint.SPListTemplateType.ListTemplateCatalog:
                            case Microsoft.SharePoint.SPListTemplateType.SolutionCatalog:
                            case Microsoft.SharePoint.SPListTemplateType.ThemeCatalog:
                                // Catalog items are named by file name only; no folder filter
                                // applies here, so items in sub-folders of a catalog are listed as
                                // well.
                                extraInfo = item.Name;
                                break;
                            case LanguagesAndTranslatorsTemplate:
                                {
                                    // Builds 'from_to' from the Language_x0020_From and
                                    // Language_x0020_To values, e.g. 'English_French'; both fields
                                    // are found by internal name and read by id.
                                    String AllocatedT = (item[item.Fields.GetFieldByInternalName("Language_x0020_From").Id]).ToString();
                                    String Requesting = (item[item.Fields.GetFieldByInternalName("Language_x0020_To").Id]).ToString();
                                    if (AllocatedT == null || AllocatedT.Length == 0)
                                    {
                                        if (Requesting == null || Requesting.Length == 0)
                                        {
                                            extraInfo = item.DisplayName;
                                            // Both values empty: the display name is used, and
                                            // this break leaves the switch before the format
                                            // below.
                                            break;
                                        }
                                    }
                                    extraInfo = String.Format("{0}_{1}", AllocatedT, Requesting);
                                }
                                break;
                            default:
                                // get the URL
                                String url = item.Url;
                                int sep = url.LastIndexOf('/');
                                String fPath = url.Substring(0, sep);
                                if (fPath.CompareTo(correspondingSubFolder.Url) != 0)
                                    continue;

                                // The default name is 'Title:UniqueId', so items with equal titles
                                // stay distinct; an empty title gives ':<guid>'.
                                extraInfo = String.Format("{0}:{1}", item.Title, item.UniqueId.ToString());
                                if (extraInfo == null || extraInfo.Length == 0)
                                {
                                    extraInfo = item.UniqueId.ToString();
                                }
                                break;
                        }

                        if (bIsVersioning)
                        {
                            ArrayList arrVersionFileNames = new ArrayList();

                            SPListItemVersionCollection versions = item.Versions;
                            foreach (SPListItemVersion version in versions)
                            {
                                // One line per version, all carrying the same UniqueId; only the
                                // label differs.
                                String line = String.Format("{0}{1}{2}{3}{4}", extraInfo.Trim(), m_asciiSepFileNameVersionString, version.VersionLabel, m_asciiSepFileNameVersionString, item.UniqueId.ToString());
                                arrVersionFileNames.Add(line);
                            }

                            // Sorted as whole strings within one item, so the order is textual:
                            // labels '1.0', '10.0', '2.0' come out in that order.
                            arrVersionFileNames.Sort();
                            arrayListOfItems.AddRange(arrVersionFileNames);
                        }
                        else
                        {
                            // The unversioned line uses -1 as version, which
                            // GetTimeInfoForListItem treats as a request for Versions[0].
                            String line = String.Format("{0}{1}-1{2}{3}", extraInfo.Trim(), m_asciiSepFileNameVersionString, m_asciiSepFileNameVersionString, item.UniqueId.ToString());
                            arrayListOfItems.Add(line);
                        }
                    }
                }
            }

            /////////////////////////////////////////////////////////////
            // Wiritng the item information to a file.
            /////////////////////////////////////////////////////////////
            System.IO.StreamWriter textWriter = new System.IO.StreamWriter(filename, false, System.Text.UTF8Encoding.UTF8);
            // The output file is overwritten (append false) and written as UTF-8, starting with
            // that encoding's byte order mark.
            foreach (System.Object value in arrayListOfItems)
            {
                // Backslash, CR and LF are removed from each entry, so every entry occupies
                // exactly one line and contains no backslash; 'a\b' is written as 'ab'.
                String textToWrite = System.Text.RegularExpressions.Regex.Replace(value.ToString(), @"[\\\n\r]", string.Empty);
                textWriter.WriteLine(textToWrite);
            }
            textWriter.Flush();
            textWriter.Close();
            arrayListOfItems.Clear();
            // Returns 0 after writing; errors other than an unmatched sub-folder surface as
            // exceptions.
            return 0;
        }

        ////////////////////////////////////////////////////////////////////////////
        // This method was migrated to C#. This method checks if the return type 
        // is supported by the SP Version.
        ////////////////////////////////////////////////////////////////////////////
        protected override bool GetListVersioning(Microsoft.SharePoint.SPList list)
        {
            // An exception while reading EnableVersioning is treated as versioning being off.
            try
            {
                return list.EnableVersioning;
            }
            catch (System.Exception e)
            {
                e.ToString();
            }
            return false;
        }

        ////////////////////////////////////////////////////////////////////////////
        // This method was migrated to C#. This method checks if the return type 
        // is supported by the SP Version.
        ////////////////////////////////////////////////////////////////////////////
        protected override bool GetQuickLaunchProperty(Microsoft.SharePoint.SPList list)
        {
            // Returns true when list.OnQuickLaunch is true. Only when reading that property throws
            // does it fall back to the parent web's quick launch, matching a second-level node by
            // title or by default view URL, both lower-cased; a plain false from the property
            // returns false without the fallback.
            try
            {
                if (list.OnQuickLaunch == true)
                {
                    return true;
                }
            }
            catch (System.Exception)
            {
                // Level-3 log whose method name is resolved through reflection on the current
                // method.
                EvEventLogger.Instance.DebugLvl(3, EvEventLogger.Instance.GetMethodName(System.Reflection.MethodInfo.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodInfo.GetCurrentMethod().Name), "Retrieving property using web navigation.");
                try
                {
                    //----------------------------------
                    // OnQuickLaunch for 2007 must access
                    // the properties in SPWeb..instead of the 
                    // list object.. this is a workaround..
                    //-----------------------------------
                    SPWeb web = list.ParentWeb;
                    // With the quick launch disabled on the web the fallback ends with false.
                    if (web.QuickLaunchEnabled == true)
                    {
                        Microsoft.SharePoint.Navigation.SPNavigationNodeCollection navCollection = web.Navigation.QuickLaunch;
                        foreach (Microsoft.SharePoint.Navigation.SPNavigationNode node in navCollection)
                        {
                            Microsoft.SharePoint.Navigation.SPNavigationNodeCollection nodeChildren = node.Children;
                            // Only child nodes are compared; headings at the top level never match
                            // a list.
                            foreach (Microsoft.SharePoint.Navigation.SPNavigationNode child in nodeChildren)
                            {
                                ///////////////////////////////////////////////////////////
                                // getting the titles of the parents and children of the
                                // quickLaunchs || and getting the DefaultView urls
                                ///////////////////////////////////////////////////////////
                                if (child.Title.ToLower() == list.Title.ToLower() || child.Url.ToLower() == list.DefaultViewUrl.ToLower())
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
                catch (System.Exception e)
                {
                    EvEventLogger.Instance.DebugLvl(1, EvEventLogger.Instance.GetMethodName(System.Reflection.MethodInfo.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodInfo.GetCurrentMethod().Name), String.Format(" Failed to retrieve QuickLaunch Property of list '{0}':{1} ", list.Title, e.Message));
                }
            }
            return false;
        }


        /// <summary>
        /// Takes one line written by GetFilesInList, finds the matching item of m_otherList and
        /// sets modifyTime plus m_iVersion, m_otherListItem and m_bIsOtherList, which
        /// BackupOtherListItem reads next. The item is looked for at the current and following
        /// positions of m_otherListEnumerator, cheap when lines come in listing order, and only
        /// then by GUID. Returns -1 with a message when a lookup inside the main try throws.
        /// </summary>
        protected override int GetTimeInfoForListItem(ref System.String errExceptionMsg, ref System.DateTime modifyTime, String sFileName)
        {
            String itemName = "";
            String itemVersion = "";
            String itemUID = "";
            char[] charSep = new char[1];
            // Only the first character of the separator string is used for splitting; a line
            // 'Title:x<sep>2.0<sep><guid>' yields the name, version '2.0' and the GUID text.
            charSep[0] = m_asciiSepFileNameVersionString[0];
            String[] arr = sFileName.Split(charSep);
            if (arr.Length > 0) itemName = arr[0];
            if (arr.Length > 1) itemVersion = arr[1];
            if (arr.Length > 2) itemUID = arr[2];

            // Parsed outside the try: a line without a valid GUID part, where itemUID stays empty,
            // throws FormatException to the caller.
            System.Guid pID = new System.Guid(itemUID);
            ////////////////////////////////////////////////////
            // Find the correct the List item of the file...
            ////////////////////////////////////////////////////
            SPListItem item = null;
            SPListItemVersion itemVersionObj = null;
            try
            {
                try
                {
                    // Current is read in its own try because an enumerator positioned before the
                    // first element or after the last can throw.
                    if (m_otherListEnumerator.Current != null)
                    {
                        // optimization is off, because FastRecall does not contain Current or Parent
                        item = (SPListItem)m_otherListEnumerator.Current;
                        // GUID strings are compared ignoring case.
                        if (String.Compare(item.UniqueId.ToString(), itemUID, true) != 0)
                        {
                            item = null;
                        }
                    }
                }
                catch
                {
                    item = null;
                }

                // Moves forward only; items before the current position are not revisited in this
                // loop.
                while (item == null && m_otherListEnumerator.MoveNext())
                {
                    // optimization is off, because FastRecall does not contain Current or Parent
                    if (m_otherListEnumerator.Current != null)
                    {
                        item = (SPListItem)m_otherListEnumerator.Current;
                        if (String.Compare(item.UniqueId.ToString(), itemUID, true) != 0)
                        {
                            item = null;
                        }
                    }
                }

                if (item == null)
                {
                    // Reset rewinds the enumerator for the next call; the item is then fetched
                    // directly by UniqueId from the item collection or, if that throws, from the
                    // list's folders.
                    m_otherListEnumerator.Reset();

                    // GUID works on gallery lists too...
                    // so try now
                    try
                    {
                        item = m_otherListItemsCollection[pID];
                    }
                    catch (Exception e)
                    {
                        e.ToString();
                        // try folders
                        item = m_otherList.Folders[pID];
                    }
                }

                if (item != null)
                {
                    EvEventLogger.Instance.Debug(2, "GetTimeInfoForListItem", "Retrieveing Item Version from version label = {0} ", itemVersion);
                    /////////////////////////////////////////////////////
                    // Retrieving the item's version
                    /////////////////////////////////////////////////////
                    if (itemVersion.Length > 0 && itemVersion.Trim().CompareTo("-1") != 0)
                    {
                        // A real label selects that version, e.g. '2.0'; an empty label or '-1'
                        // takes Versions[0] instead.
                        itemVersionObj = item.Versions.GetVersionFromLabel(itemVersion);
                    }
                    else
                    {
                        try
                        {
                            // Versions[0] is the first entry of the item's version collection; if
                            // the item has none, the catch below takes over.
                            itemVersionObj = item.Versions[0];
                        }
                        catch
                        {
                            // gallery list
                            ////////////////////////////////////////////
                            // Retrieving the modified time
                            ////////////////////////////////////////////
                            Microsoft.SharePoint.SPField fieldValue = item.Fields.GetFieldByInternalName("Created");
                            // The Created field, looked up by internal name and read through its
                            // title, supplies the time when no version entry exists.
                            modifyTime = System.Convert.ToDateTime(item[fieldValue.Title]);
                            m_iVersion = 0x200; // hack
                            // m_iVersion is list item id! not version history id!!
                            m_otherListItem = item;
                            // Returns early, so the version-based assignments after the try do not
                            // run for this case.
                            m_bIsOtherList = true;
                            return 0;
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                errExceptionMsg = String.Format("Failed to get the List Item : {0}", e.ToString());
                // Logs the three parsed parts and whether the list is a multiple-data list, to
                // identify the failing line.
                EvEventLogger.Instance.Debug(1, EvEventLogger.Instance.GetMethodName(System.Reflection.MethodInfo.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodInfo.GetCurrentMethod().Name), "ItemName: {0} , Version: {1} , GUID: {2} , IsMultipleDataList = {3}", itemName, itemVersion, itemUID, m_otherList.MultipleDataList.ToString());
                return -1;
            }
            ////////////////////////////////////////////
            // Retrieving the modified time
            ////////////////////////////////////////////		

            modifyTime = itemVersionObj.Created;
            // A version's Created is when that version was saved; VersionId is the internal id
            // that BackupOtherListItem passes to Versions.GetVersionFromID.
            m_iVersion = itemVersionObj.VersionId;
            // The version's parent item is stored rather than the local item variable; both refer
            // to the same list item.
            m_otherListItem = itemVersionObj.ListItem;
            m_bIsOtherList = true;
            return 0;
        }
        protected override bool IsListItemHasUniqueRoleAssignments(Microsoft.SharePoint.SPListItem listItem)
        {
            try
            {
                return listItem.HasUniqueRoleAssignments;
            }
            catch
            {
            }

            return false;
        }
        ////////////////////////////////////////////////////////////////////////////
        // This method was migrated to C#. This method backsup the properties of
        // multi lined text fields.
        ////////////////////////////////////////////////////////////////////////////
        protected override int GetMultiLineTextFieldProperties(ref String xmlDataString, ref String errExceptionMsg, Microsoft.SharePoint.SPField spF, System.Int32 numFieldsAccessed)
        {
            // Adds the base class tags for the field, then three multi-line text settings for
            // field number numFieldsAccessed. The base call's return value is not checked; any
            // exception, including the cast failing for a field that is not SPFieldMultiLineText,
            // is logged at level 1 and returns -1 after whatever was already appended.
            try
            {
                base.GetMultiLineTextFieldProperties(ref xmlDataString, ref errExceptionMsg, spF, numFieldsAccessed);

                Microsoft.SharePoint.SPFieldMultiLineText spMLT = (Microsoft.SharePoint.SPFieldMultiLineText)spF;

                // The rich text mode enum is converted to its integer value, so the tag holds
                // digits rather than a member name.
                Int32 convertedInt = System.Convert.ToInt32(spMLT.RichTextMode);
                xmlDataString = xmlDataString + String.Format("<Field_{0}_RichTextMode>{1}</Field_{2}_RichTextMode>", numFieldsAccessed, convertedInt.ToString(), numFieldsAccessed);
                // Same UnlmitedLength tag name as written by GetLookupProperties.
                xmlDataString = xmlDataString + String.Format("<Field_{0}_UnlmitedLength>{1}</Field_{2}_UnlmitedLength>", numFieldsAccessed, (spMLT.UnlimitedLengthInDocumentLibrary).ToString(), numFieldsAccessed);
                xmlDataString = xmlDataString + String.Format("<Field_{0}_AppendOnly>{1}</Field_{2}_AppendOnly>", numFieldsAccessed, (spMLT.AppendOnly).ToString(), numFieldsAccessed);
            }
            catch (System.Exception e)
            {
                String sErrException = String.Format("Error accessing properties of MultiLineText field.\n\n");
                errExceptionMsg = sErrException + e.ToString();
                EvEventLogger.Instance.DebugLvl(1, EvEventLogger.Instance.GetMethodName(System.Reflection.MethodInfo.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodInfo.GetCurrentMethod().Name), errExceptionMsg);
                return -1;
            }
            return 0;
        }
        ////////////////////////////////////////////////////////////////////////////
        // This method was migrated to C#. This method backsup the advanced 
        // properties for document libraries.
        ////////////////////////////////////////////////////////////////////////////
        protected override void GetDocLibAdvancedProperties(ref String xmlDataString, Microsoft.SharePoint.SPDocumentLibrary docLibrary)
        {
            // DefaultItemOpen is written as its integer value. The long concatenation below is
            // evaluated before assignment and is unguarded, so an exception from any of its
            // properties reaches the caller with none of these tags appended, while the IRM block
            // further down is optional.
            Int32 iDefaultItemOpen = System.Convert.ToInt32(docLibrary.DefaultItemOpen);
            xmlDataString = xmlDataString + "<SendToLocationName>" + SPEncode.HtmlEncode(docLibrary.SendToLocationName.ToString()) + "</SendToLocationName><SendToLocationUrl>" + SPEncode.HtmlEncode(docLibrary.SendToLocationUrl.ToString()) + "</SendToLocationUrl><EnableFolderCreation>" + docLibrary.EnableFolderCreation.ToString() + "</EnableFolderCreation><NoCrawl>" + docLibrary.NoCrawl.ToString() + "</NoCrawl><IrmEnabled>" + docLibrary.IrmEnabled.ToString() + "</IrmEnabled><IrmExpire>" + docLibrary.IrmExpire.ToString() + "</IrmExpire><IrmReject>" + docLibrary.IrmReject.ToString() + "</IrmReject><ContentTypesEnabled>" + docLibrary.ContentTypesEnabled.ToString() + "</ContentTypesEnabled><DefaultItemOpen>" + iDefaultItemOpen.ToString() + "</DefaultItemOpen>";

            try
            {
                // IRM settings live in the root folder's property bag under vti_irm_ keys and are
                // read only when IRM is on.
                if (docLibrary.IrmEnabled == true)
                {
                    Microsoft.SharePoint.SPFolder rootFolder = docLibrary.RootFolder;

                    //-------------------------------------------
                    // IRM Settings
                    //-------------------------------------------
                    xmlDataString = xmlDataString + "<vti_irm_IrmPrint>" + rootFolder.Properties["vti_irm_IrmPrint"].ToString() + "</vti_irm_IrmPrint>";
                    xmlDataString = xmlDataString + "<vti_irm_IrmVBA>" + rootFolder.Properties["vti_irm_IrmVBA"].ToString() + "</vti_irm_IrmVBA>";
                    xmlDataString = xmlDataString + "<vti_irm_IrmOffline>" + rootFolder.Properties["vti_irm_IrmOffline"].ToString() + "</vti_irm_IrmOffline>";
                    xmlDataString = xmlDataString + "<vti_irm_IrmOfflineDays>" + rootFolder.Properties["vti_irm_IrmOfflineDays"].ToString() + "</vti_irm_IrmOfflineDays>";
                    xmlDataString = xmlDataString + "<vti_irm_IrmExpireDate>" + rootFolder.Properties["vti_irm_IrmExpireDate"].ToString() + "</vti_irm_IrmExpireDate>";
                    // Title and description are HTML-encoded; the other IRM values are written as
                    // their ToString text. A key absent from the bag makes ToString throw, which
                    // stops the remaining IRM tags but keeps those already added.
                    xmlDataString = xmlDataString + "<vti_irm_IrmTitle>" + SPEncode.HtmlEncode(rootFolder.Properties["vti_irm_IrmTitle"].ToString()) + "</vti_irm_IrmTitle>";
                    xmlDataString = xmlDataString + "<vti_irm_IrmDescription>" + SPEncode.HtmlEncode(rootFolder.Properties["vti_irm_IrmDescription"].ToString()) + "</vti_irm_IrmDescription>";
                }
            }
            catch (System.Exception e)
            {
                // Logged at level 3 only; the caller is not told of the failure.
                EvEventLogger.Instance.DebugLvl(3, EvEventLogger.Instance.GetMethodName(System.Reflection.MethodInfo.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodInfo.GetCurrentMethod().Name), String.Format(" Failed to retrieve advanced IRM Properties {0}", e.Message));
            }
        }

        ////////////////////////////////////////////////////////////////////////////
        // This method was migrated to C#. This method backup the 2007 RSS 
        // settings for a document library.
        ////////////////////////////////////////////////////////////////////////////
        protected override void GetListRssProperties(ref String xmlDataString, Microsoft.SharePoint.SPList list)
        {
            // Stores the flag in the inherited m_bAllowRssFeeds field as well as writing the
            // AllowRssFeeds tag.
            m_bAllowRssFeeds = list.AllowRssFeeds;
            // add this tag in the xml...
            xmlDataString = xmlDataString + "<AllowRssFeeds>" + list.AllowRssFeeds.ToString() + "</AllowRssFeeds>";
        }

        ///////////////////////////////////////////////////////////////////////////
        // This method was migrated to C#. No advanced settings are backed up
        // for a list.
        ///////////////////////////////////////////////////////////////////////////
        protected override void GetListAdvancedSettings(ref String xmlDataString, Microsoft.SharePoint.SPList list)
        {
        }

        ////////////////////////////////////////////////////////////////////////////
        // This method was migrated to C#. This method backsup the rss setting of
        // for the 2007 view.
        ////////////////////////////////////////////////////////////////////////////
        protected override void BackupRssViewProperties(ref System.String errExceptionMsg, ref System.Text.StringBuilder xmlDataString)
        {
            // Writes the RSS settings of the list behind m_spView, which the caller must have set.
            // They are read from the property bag of that list's root folder under vti_rss_ keys
            // rather than from the view.
            try
            {
                //-------------------------------------
                //  This information needs to read through
                //  SPFolder..
                //-------------------------------------
                Microsoft.SharePoint.SPFolder viewFolder = m_spView.ParentList.RootFolder;

                //-------------------------------------
                //  Channel and article properties
                //-------------------------------------
                xmlDataString = xmlDataString.AppendFormat("<vti_rss_LimitDescriptionLength>{0}</vti_rss_LimitDescriptionLength>", viewFolder.Properties["vti_rss_LimitDescriptionLength"]);
                // AppendFormat returns the same builder, so the assignment leaves the reference
                // unchanged. The first three values are passed as objects and an absent key
                // formats as an empty string; the later ones call ToString, so an absent key there
                // throws and ends the sequence with errExceptionMsg set.
                xmlDataString = xmlDataString.AppendFormat("<vti_rss_DocumentAsEnclosure>{0}</vti_rss_DocumentAsEnclosure>", viewFolder.Properties["vti_rss_DocumentAsEnclosure"]);
                xmlDataString = xmlDataString.AppendFormat("<vti_rss_DocumentAsLink>{0}</vti_rss_DocumentAsLink>", viewFolder.Properties["vti_rss_DocumentAsLink"]);
                // Free-text values (channel title, description, image URL) are HTML-encoded; the
                // numeric limits are not.
                xmlDataString = xmlDataString.AppendFormat("<vti_rss_ChannelTitle>{0}</vti_rss_ChannelTitle>", SPEncode.HtmlEncode(viewFolder.Properties["vti_rss_ChannelTitle"].ToString()));
                xmlDataString = xmlDataString.AppendFormat("<vti_rss_ChannelDescription>{0}</vti_rss_ChannelDescription>", SPEncode.HtmlEncode(viewFolder.Properties["vti_rss_ChannelDescription"].ToString()));
                xmlDataString = xmlDataString.AppendFormat("<vti_rss_ChannelImageUrl>{0}</vti_rss_ChannelImageUrl>", SPEncode.HtmlEncode(viewFolder.Properties["vti_rss_ChannelImageUrl"].ToString()));
                xmlDataString = xmlDataString.AppendFormat("<vti_rss_ItemLimit>{0}</vti_rss_ItemLimit>", viewFolder.Properties["vti_rss_ItemLimit"].ToString());
                xmlDataString = xmlDataString.AppendFormat("<vti_rss_DayLimit>{0}</vti_rss_DayLimit>", viewFolder.Properties["vti_rss_DayLimit"].ToString());
            }
            catch (System.Exception e)
            {
                // Tags appended before the failure stay in the builder; the method has no return
                // value to signal it.
                errExceptionMsg = e.ToString();
            }
        }
        /// <summary>
        /// Four list flags written one after another without a guard; an exception from one reaches
        /// the caller after the preceding tags were appended.
        /// </summary>
        protected override void GetListAdvancedProperties(ref String xmlDataString, Microsoft.SharePoint.SPList list)
        {
            xmlDataString = xmlDataString + "<EnableFolderCreation>" + list.EnableFolderCreation.ToString() + "</EnableFolderCreation>";

            xmlDataString = xmlDataString + "<NoCrawl>" + list.NoCrawl.ToString() + "</NoCrawl>";

            xmlDataString = xmlDataString + "<IrmEnabled>" + list.IrmEnabled.ToString() + "</IrmEnabled>";

            xmlDataString = xmlDataString + "<ContentTypesEnabled>" + list.ContentTypesEnabled.ToString() + "</ContentTypesEnabled>";
        }
        /// <summary>
        /// Writes True when the list has a field with the fixed id used here and False otherwise.
        /// Only ArgumentException counts as absence; any other exception from the lookup reaches
        /// the caller.
        /// </summary>
        protected override void GetAudienceTargetingSetting(ref String xmlDataString, Microsoft.SharePoint.SPList list)
        {
            /////////////////////////////////////////////////////
            // Getting the audience targeting field
            /////////////////////////////////////////////////////
            SPField spF = null;

            try
            {
                spF = list.Fields[new Guid("61cbb965-1e04-4273-b658-eedaa662f48d")];
            }
            catch (System.ArgumentException)
            {
            }

            if (spF != null)
            {
                xmlDataString = xmlDataString + "<EnableAudienceTargeting>True</EnableAudienceTargeting>";
            }
            else
            {
                xmlDataString = xmlDataString + "<EnableAudienceTargeting>False</EnableAudienceTargeting>";
            }
        }

        ///////////////////////////////////////////////////////////////////////////
        // This method was migrated to C#. This method backups the audience
        // from the audience list item for MOSS 2007.
        ///////////////////////////////////////////////////////////////////////////
        protected override void BackupAudienceList(ref System.Text.StringBuilder xmlDataString, ref Microsoft.SharePoint.SPListItem spLI)
        {
            /////////////////////////////////////////////////////
            // Getting the audience targeting field
            /////////////////////////////////////////////////////
            Microsoft.SharePoint.SPField spF = null;
            // Same field id as GetAudienceTargetingSetting, looked up on the item; when the field
            // is absent the method returns without a tag.
            try
            {
                spF = spLI.Fields[new Guid("61cbb965-1e04-4273-b658-eedaa662f48d")];
            }
            catch (System.ArgumentException)
            {
                return;
            }

            try
            {
                // The value is read from the item by the text spF.ToString() returns; a null value
                // makes ToString throw and the catch drops the tag.
                String value = spLI[spF.ToString()].ToString();
                if (value != null)
                {
                    xmlDataString.AppendFormat("<TargetAudiences>{0}</TargetAudiences>", value);
                }
            }
            catch (System.Exception)
            {
            }
        }
        protected override void GetMinorVersioningStatus(ref System.String xmlDataString, Microsoft.SharePoint.SPList list)
        {
            // Written without a guard as True or False.
            xmlDataString = xmlDataString + "<EnableMinorVersions>" + list.EnableMinorVersions.ToString() + "</EnableMinorVersions>";
        }
        ////////////////////////////////////////////////////////////////////////////
        // This method was migrated to C#. This method retrieves the document with
        // the corresponding version.
        ////////////////////////////////////////////////////////////////////////////
        protected override int BackupOtherListItem(ref System.String errExceptionMsg, ref System.String itemAttributes, ref System.Byte[] fileMetaData, ref System.Byte[] fileData)
        {
            // Builds the backup record for the item chosen by GetTimeInfoForListItem
            // (m_otherListItem, m_otherList, m_iVersion). fileMetaData becomes a 4-byte length
            // followed by the FileMetaData tag block in UTF-16; fileData holds length-prefixed
            // attachments, a 10-byte 'N/A' record when there are none, or the item's file bytes
            // for galleries and document libraries; itemAttributes joins version, author, name and
            // total size with the character 0x12. Returns -1 with a message on an unhandled
            // failure, and 0 in the file-not-found case too.
            try
            {
                System.Text.StringBuilder xmlDataString = new System.Text.StringBuilder();
                int numFieldsAccessed = 0;
                int numAttachments = 0;
                String author = "N/A";
                String name = "N/A";
                String sData = "";
                String xmlDataString1 = "";
                System.Boolean bBackupAttachments = false;
                String allDayEvent = "";
                // Placeholder values; the event handling below replaces them for Events and
                // Meetings lists.
                System.DateTime startTimeMeeting = System.DateTime.Now;
                int startTimeMeetingIndex = 0;
                bool setStartTimeMeeting = false;
                int endTimeMeetingIndex = 0;
                bool setEndTimeMeeting = false;
                // The version recorded by GetTimeInfoForListItem. A null result is an error only
                // when the list has versioning on; otherwise every later read falls back to the
                // item itself.
                Microsoft.SharePoint.SPListItemVersion spThisListItemVersion = m_otherListItem.Versions.GetVersionFromID(m_iVersion);
                if (spThisListItemVersion == null)
                {
                    if (m_otherListItem.ParentList.EnableVersioning)
                    {
                        errExceptionMsg = "Could not get list item version";
                        return -1;
                    }
                    else
                        EvEventLogger.Instance.Debug(1, EvEventLogger.Instance.GetMethodName(System.Reflection.MethodInfo.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodInfo.GetCurrentMethod().Name), "Unable to get ListItemVersion({0}) for {1} using ListItem", m_iVersion, m_otherListItem.Url);
                }

                // ParentListType is the template's enum name, or digits for a template value
                // without a name.
                xmlDataString1 = "<FileMetaData><ParentListType>" + m_otherList.BaseTemplate.ToString() + "</ParentListType>";
                xmlDataString.Append(xmlDataString1);
                xmlDataString.Append("<BaseType>" + m_otherList.BaseType.ToString() + "</BaseType>");
                if (m_otherList.BaseTemplate == SPListTemplateType.DiscussionBoard)
                {
                    // Discussion items get 'Subject:ID' as DisplayName, the same form
                    // GetFilesInList used for their name part.
                    string sDisplayName = string.Format("{0}:{1}", SPEncode.HtmlEncode(m_otherListItem.DisplayName), m_otherListItem.ID.ToString());
                    xmlDataString.Append("<DisplayName>" + sDisplayName + "</DisplayName>");
                }
                if (m_otherList.BaseTemplate == SPListTemplateType.MeetingUser)
                {
                    String username = null;
                    // Title is preferred and Name is the fallback; no MeetingUserName tag is
                    // written when both are null.
                    if (m_otherListItem.Title != null)
                    {
                        username = m_otherListItem.Title;
                    }
                    else
                    {
                        if (m_otherListItem.Name != null)
                        {
                            username = m_otherListItem.Name;
                        }
                    }
                    if (username != null)
                    {
                        xmlDataString.Append("<MeetingUserName>" + username + "</MeetingUserName>");
                    }
                }
                // SPVersion is 3 for this class; FileType Item marks a list item rather than a
                // document.
                xmlDataString.Append("<SPVersion>" + GetSPVersion().ToString() + "</SPVersion>");
                xmlDataString.Append("<FileType>Item</FileType>");
                // Author, editor and both times share one try, so a failure at any step drops that
                // tag and all later ones in this block; an unknown editor id, for example, also
                // drops both time tags.
                try
                {
                    String creator = "";
                    String modifiedby = "";

                    /////////////////////////////////////////////////////
                    // Retrieving Author information
                    /////////////////////////////////////////////////////
                    Microsoft.SharePoint.SPField fieldValue = m_otherList.Fields.GetFieldByInternalName("Author");
                    // User fields hold text of the form 'id;#display name'; the number before ';'
                    // is the user id. '12;#name' gives id 12, whose LoginName from AllUsers is
                    // written, HTML-encoded.
                    creator = (m_otherListItem[fieldValue.Title]).ToString();

                    if (creator != "")
                    {
                        int valueIndex = creator.IndexOf(';');
                        if (valueIndex > -1)
                        {
                            int authorID = System.Convert.ToInt32(creator.Substring(0, valueIndex));
                            Microsoft.SharePoint.SPUser effectiveUser = m_otherList.ParentWeb.AllUsers.GetByID(authorID);
                            creator = effectiveUser.LoginName;
                            xmlDataString.Append("<Author>" + SPEncode.HtmlEncode(creator) + "</Author>");
                        }
                    }

                    /////////////////////////////////////////////////////
                    // Retrieving ModifiedBy
                    /////////////////////////////////////////////////////
                    fieldValue = m_otherList.Fields.GetFieldByInternalName("Editor");
                    modifiedby = (m_otherListItem[fieldValue.Title]).ToString();

                    if (modifiedby != "")
                    {
                        int valueIndex = modifiedby.IndexOf(';');
                        if (valueIndex > -1)
                        {
                            int authorID = System.Convert.ToInt32(modifiedby.Substring(0, valueIndex));
                            Microsoft.SharePoint.SPUser effectiveUser = m_otherList.ParentWeb.AllUsers.GetByID(authorID);
                            modifiedby = effectiveUser.LoginName;
                            xmlDataString.Append("<ModifiedBy>" + SPEncode.HtmlEncode(modifiedby) + "</ModifiedBy>");
                        }
                    }

                    /////////////////////////////////////////////////////
                    // Retrieving created time.
                    /////////////////////////////////////////////////////
                    fieldValue = m_otherList.Fields.GetFieldByInternalName("Created");
                    System.DateTime dtCreated = (System.DateTime)m_otherListItem[fieldValue.Title]; ;
                    // Times are converted to UTC and written in the current culture's default
                    // DateTime format.
                    dtCreated = dtCreated.ToUniversalTime();
                    String sCreatedTime = dtCreated.ToString();
                    xmlDataString.Append("<TimeCreated>" + sCreatedTime + "</TimeCreated>");

                    /////////////////////////////////////////////////////
                    // Retrieving modified time.
                    /////////////////////////////////////////////////////
                    fieldValue = m_otherList.Fields.GetFieldByInternalName("Modified");
                    System.DateTime dtModified = (System.DateTime)m_otherListItem[fieldValue.Title]; ;
                    dtModified = dtModified.ToUniversalTime();
                    String sModifiedTime = dtModified.ToString();
                    xmlDataString.Append("<TimeLastModified>" + sModifiedTime + "</TimeLastModified>");
                }
                catch
                {
                }

                /////////////////////////////////////////////////////
                // Retrieving FileSystemObjectType
                /////////////////////////////////////////////////////
                if (Microsoft.SharePoint.SPListTemplateType.DiscussionBoard == m_otherList.BaseTemplate)
                {
                    // Only discussion boards record whether the item is a folder or a file.
                    xmlDataString.Append("<SPFileSystemObjectType>" + m_otherListItem.FileSystemObjectType.ToString() + "</SPFileSystemObjectType>");
                }

                /////////////////////////////////////////////////////
                // Retrieving Role Assignment
                /////////////////////////////////////////////////////
                xmlDataString.Append("<HasUniqueRoleAssignments>" + m_otherListItem.HasUniqueRoleAssignments.ToString() + "</HasUniqueRoleAssignments>");

                String sPermissions = "";
                // Permission XML from the item overload is embedded directly inside FileMetaData;
                // its return value, always 0, is ignored.
                GetPermissions(ref errExceptionMsg, m_otherListItem, ref sPermissions);
                if (sPermissions.Length != 0)
                {
                    xmlDataString.Append(sPermissions);
                }

                /////////////////////////////////////////////////////
                // Retrieving the event start and end time.
                /////////////////////////////////////////////////////
                startTimeMeeting = System.DateTime.Now;
                System.DateTime endTimeMeeting = System.DateTime.Now;
                bool allDayMeeting = false;
                // Events and Meetings lists compute a meeting start and end, which are written
                // later in place of the EventDate and EndDate values.
                if (m_otherList.BaseTemplate == SPListTemplateType.Events || m_otherList.BaseTemplate == SPListTemplateType.Meetings)
                {
                    if (spThisListItemVersion != null)
                    {
                        // EventDate is read without a try; a failure here ends the whole item with
                        // -1.
                        startTimeMeeting = System.Convert.ToDateTime(spThisListItemVersion["EventDate"]);
                    }
                    else
                    {
                        startTimeMeeting = System.Convert.ToDateTime(m_otherListItem["EventDate"]);
                    }
                    try
                    {
                        if (spThisListItemVersion != null)
                        {
                            // The flag held in allDayMeeting is read from the Recurrence field,
                            // then from fRecurrence; if both fail it stays false.
                            allDayMeeting = System.Convert.ToBoolean(spThisListItemVersion["Recurrence"]);
                        }
                        else
                        {
                            allDayMeeting = System.Convert.ToBoolean(m_otherListItem["Recurrence"]);
                        }
                    }
                    catch
                    {
                        try
                        {
                            if (spThisListItemVersion != null)
                            {
                                allDayMeeting = System.Convert.ToBoolean(spThisListItemVersion["fRecurrence"]);
                            }
                            else
                            {
                                allDayMeeting = System.Convert.ToBoolean(m_otherListItem["fRecurrence"]);
                            }
                        }
                        catch
                        {
                        }
                    }

                    if (allDayMeeting)
                    {
                        if (spThisListItemVersion != null)
                        {
                            // When that flag is true the end is start plus Duration seconds, so
                            // 09:00 plus 3600 gives 10:00; otherwise EndDate is read.
                            endTimeMeeting = startTimeMeeting + new System.TimeSpan(0, 0, System.Convert.ToInt32(spThisListItemVersion["Duration"]));
                        }
                        else
                        {
                            endTimeMeeting = startTimeMeeting + new System.TimeSpan(0, 0, System.Convert.ToInt32(m_otherListItem["Duration"]));
                        }
                    }
                    else
                    {
                        if (spThisListItemVersion != null)
                        {
                            endTimeMeeting = System.Convert.ToDateTime(spThisListItemVersion["EndDate"]);
                        }
                        else
                        {
                            endTimeMeeting = System.Convert.ToDateTime(m_otherListItem["EndDate"]);
                        }
                    }
                }

                /////////////////////////////////////////////////////////////////////
                // Evalutaing item fields..
                /////////////////////////////////////////////////////////////////////
                Microsoft.SharePoint.SPFieldCollection fields = null;
                // Fields come from the version when it exists, else from the item, matching where
                // the values are read below.
                if (spThisListItemVersion != null)
                {
                    fields = spThisListItemVersion.Fields;
                }
                else
                {
                    fields = m_otherListItem.Fields;
                }

                foreach (Microsoft.SharePoint.SPField field in fields)
                {
                    String displayName = "";
                    // Title is preferred, then InternalName, then StaticName; the result is
                    // written as the field title and used for the fallback value lookup.
                    displayName = field.Title;
                    if (displayName == null)
                    {
                        displayName = field.InternalName;
                    }

                    if (displayName == null)
                    {
                        displayName = field.StaticName;
                    }

                    //////////////////////////////////////////////////////////////////
                    // Retrieving the field title
                    //////////////////////////////////////////////////////////////////
                    try
                    {
                        // Only a name still null after all three fallbacks returns -1; an
                        // exception while writing the title skips the field without advancing
                        // numFieldsAccessed.
                        xmlDataString1 = displayName;
                        if (xmlDataString1 != null)
                        {
                            xmlDataString.AppendFormat("<Field_{0}_Title>{1}</Field_{2}_Title>", numFieldsAccessed, SPEncode.HtmlEncode(xmlDataString1), numFieldsAccessed);
                        }
                        else
                        {
                            errExceptionMsg = "Null 'Title' property";
                            return -1;
                        }
                    }
                    catch (System.Exception e)
                    {
                        e.ToString();
                        continue;
                    }

                    //////////////////////////////////////////////////////////////////
                    // Retrieving the field internal name.
                    //////////////////////////////////////////////////////////////////
                    try
                    {
                        xmlDataString1 = field.InternalName.ToString();
                        if (xmlDataString1 != null)
                        {
                            // sData keeps the internal name for the value lookup and for the
                            // Author, Title, EventDate and EndDate checks below.
                            sData = xmlDataString1;
                            xmlDataString.AppendFormat("<Field_{0}_InternalName>{1}</Field_{2}_InternalName>", numFieldsAccessed, SPEncode.HtmlEncode(xmlDataString1), numFieldsAccessed);
                        }
                        else
                        {
                            errExceptionMsg = "Null 'InternalName' property";
                            return -1;
                        }
                    }
                    catch (System.Exception e)
                    {
                        String sErrException = String.Format("Error accessing the 'InternalName' property.\n\n");
                        errExceptionMsg = sErrException + e.ToString();
                        // A failure reading InternalName ends the whole item with -1.
                        return -1;
                    }

                    //////////////////////////////////////////////////////////////////
                    // Retrieving the type of the field
                    //////////////////////////////////////////////////////////////////
                    try
                    {
                        // The type text is kept in xmlDataString1 and tested for DATETIME further
                        // down.
                        xmlDataString1 = field.TypeAsString.ToString();
                        if (xmlDataString1 != null)
                        {
                            xmlDataString.AppendFormat("<Field_{0}_TypeAsString>{1}</Field_{2}_TypeAsString>", numFieldsAccessed, xmlDataString1, numFieldsAccessed);
                        }
                        else
                        {
                            errExceptionMsg = "Null 'TypeAsString' property";
                            return -1;
                        }
                    }
                    catch
                    {
                    }

                    //////////////////////////////////////////////////////////////////
                    // Retieving the field value.
                    //////////////////////////////////////////////////////////////////
                    try
                    {
                        Object value = null;
                        String stringValue = null;
                        try
                        {
                            if (spThisListItemVersion != null)
                            {
                                // Values are read by internal name first; if that throws they are
                                // read by display name.
                                value = spThisListItemVersion[sData];
                            }
                            else
                            {
                                value = m_otherListItem[sData];
                            }
                            if (value != null)
                            {
                                stringValue = value.ToString();
                            }
                        }
                        ////////////////////////////////////////////////////////////////
                        // Sometimes, a field cannot be accessed through its 'Internal
                        // Name', so it will be accessed through its 'Title'
                        ////////////////////////////////////////////////////////////////
                        catch
                        {
                            EvEventLogger.Instance.DebugLvl(3, EvEventLogger.Instance.GetMethodName(System.Reflection.MethodInfo.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodInfo.GetCurrentMethod().Name), String.Format("Cannot access the field '{0}', switching to internal name '{1}'", displayName, sData));

                            if (spThisListItemVersion != null)
                            {
                                value = spThisListItemVersion[displayName];
                            }
                            else
                            {
                                value = m_otherListItem[displayName];
                            }
                            if (value != null)
                            {
                                stringValue = value.ToString();
                            }
                        }

                        if (value != null)
                        {
                            //               	field is Author? Author is subclassed, so things change
                            if (sData == "Author")
                            {
                                try
                                {
                                    // author feeds itemAttributes; it becomes the version
                                    // creator's login only when the list shows users and a version
                                    // exists, and stays 'N/A' otherwise.
                                    if (m_otherList.ShowUser && spThisListItemVersion != null)
                                        author = spThisListItemVersion.CreatedBy.User.LoginName;
                                    else
                                        author = "N/A";
                                }
                                catch
                                {
                                    author = "N/A";
                                    EvEventLogger.Instance.DebugLvl(3, EvEventLogger.Instance.GetMethodName(System.Reflection.MethodInfo.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodInfo.GetCurrentMethod().Name), String.Format("Cannot access the field '{0}'", displayName));
                                }

                            }
                            else if (sData == "Title")
                            {
                                // The Title value becomes the name part of itemAttributes.
                                name = stringValue;
                            }

                            // in case a date is specified incorrectly, keep going...
                            if (xmlDataString1.ToUpper() == "DATETIME")
                            {
                                // For Events and Meetings lists the EventDate and EndDate value
                                // tags are held back and written after the loop at their recorded
                                // indexes; every other DateTime value is reparsed and written now.
                                bool bEventField = m_otherList.BaseTemplate == SPListTemplateType.Events || m_otherList.BaseTemplate == SPListTemplateType.Meetings;
                                if (bEventField && sData == "EventDate")
                                {
                                    // The value read from the field replaces the start computed
                                    // from EventDate before the loop.
                                    startTimeMeeting = System.Convert.ToDateTime(stringValue.ToString());
                                    startTimeMeetingIndex = numFieldsAccessed;
                                    setStartTimeMeeting = true;
                                }
                                else if (bEventField && sData == "EndDate")
                                {
                                    // Only the index is recorded; the end written later is
                                    // endTimeMeeting from before the loop, not this field's value.
                                    endTimeMeetingIndex = numFieldsAccessed;
                                    //	Clean SharePoint 2007. DateTime.Max leads to crash in Restore
                                    setEndTimeMeeting = true;
                                }
                                else
                                {
                                    DateTime myDate = System.DateTime.Now;
                                    // Reparsed with Convert.ToDateTime under the current culture
                                    // and written in its default format; an unparsable value
                                    // throws and is caught below as fatal.
                                    myDate = System.Convert.ToDateTime(stringValue);
                                    xmlDataString.AppendFormat("<Field_{0}_Value>{1}</Field_{2}_Value>", numFieldsAccessed, SPEncode.HtmlEncode(myDate.ToString()), numFieldsAccessed);
                                }
                            }
                            else
                            {
                                xmlDataString.AppendFormat("<Field_{0}_Value>{1}</Field_{2}_Value>", numFieldsAccessed, SPEncode.HtmlEncode(stringValue), numFieldsAccessed);
                            }
                        }
                        else
                        {
                            // A null value is written as N/A, so every counted field carries a
                            // Value tag except the held-back event fields.
                            xmlDataString.AppendFormat("<Field_{0}_Value>N/A</Field_{1}_Value>", numFieldsAccessed, numFieldsAccessed);
                        }
                    }
                    catch (System.Exception e)
                    {
                        String sErrException = String.Format("Error accessing the value of the field '{0}'.\n\n", displayName);
                        errExceptionMsg = sErrException + e.ToString();
                        // Any failure while reading or writing the value ends the item with -1.
                        return -1;
                    }
                    //////////////////////////////////////////////////////
                    // Retrieving description of the field
                    //////////////////////////////////////////////////////
                    try
                    {
                        // Each of the following attributes sits in its own try; an attribute that
                        // throws is left out and the field still counts.
                        xmlDataString1 = field.Description.ToString();
                        if (xmlDataString1 != null)
                        {
                            xmlDataString.AppendFormat("<Field_{0}_Description>{1}</Field_{2}_Description>", numFieldsAccessed, SPEncode.HtmlEncode(xmlDataString1), numFieldsAccessed);
                        }
                        else
                        {
                            continue;
                        }
                    }
                    catch (System.Exception)
                    {
                    }

                    //////////////////////////////////////////////////////
                    // Retrieving default value of the field
                    //////////////////////////////////////////////////////
                    try
                    {
                        xmlDataString1 = field.DefaultValue.ToString();
                        if (xmlDataString1 != null)
                        {
                            xmlDataString.AppendFormat("<Field_{0}_DefaultValue>{1}</Field_{2}_DefaultValue>", numFieldsAccessed, SPEncode.HtmlEncode(xmlDataString1), numFieldsAccessed);
                        }
                        else
                        {
                            continue;
                        }
                    }
                    catch (System.Exception)
                    {
                    }

                    //////////////////////////////////////////////////////
                    // Retrieving default value formula of the field
                    //////////////////////////////////////////////////////
                    try
                    {
                        xmlDataString1 = field.DefaultFormula.ToString();
                        if (xmlDataString1 != null)
                        {
                            xmlDataString.AppendFormat("<Field_{0}_DefaultFormula>{1}</Field_{2}_DefaultFormula>", numFieldsAccessed, SPEncode.HtmlEncode(xmlDataString1), numFieldsAccessed);
                        }
                        else
                        {
                            continue;
                        }
                    }
                    catch (System.Exception)
                    {
                    }

                    //////////////////////////////////////////////////////
                    // Retrieving direction of the field
                    //////////////////////////////////////////////////////
                    try
                    {
                        xmlDataString1 = field.Direction.ToString();
                        if (xmlDataString1 != null)
                        {
                            xmlDataString.AppendFormat("<Field_{0}_Direction>{1}</Field_{2}_Direction>", numFieldsAccessed, xmlDataString1, numFieldsAccessed);
                        }
                        else
                        {
                            continue;
                        }
                    }
                    catch (System.Exception)
                    {
                    }

                    //////////////////////////////////////////////////////
                    // Retrieving display size of the field
                    //////////////////////////////////////////////////////
                    try
                    {
                        xmlDataString1 = field.DisplaySize.ToString();
                        if (xmlDataString1 != null)
                        {
                            xmlDataString.AppendFormat("<Field_{0}_DisplaySize>{1}</Field_{2}_DisplaySize>", numFieldsAccessed, xmlDataString1, numFieldsAccessed);
                        }
                        else
                        {
                            continue;
                        }
                    }
                    catch (System.Exception)
                    {
                    }

                    //////////////////////////////////////////////////////
                    // Retrieving if the field is hidden or not
                    //////////////////////////////////////////////////////
                    try
                    {
                        xmlDataString1 = field.Hidden.ToString();
                        if (xmlDataString1 != null)
                        {
                            xmlDataString.AppendFormat("<Field_{0}_Hidden>{1}</Field_{2}_Hidden>", numFieldsAccessed, xmlDataString1, numFieldsAccessed);
                        }
                        else
                        {
                            continue;
                        }
                    }
                    catch (System.Exception)
                    {
                    }

                    //////////////////////////////////////////////////////
                    // Retrieving if the field is readonly or not
                    //////////////////////////////////////////////////////
                    try
                    {
                        if (displayName != null)
                        {
                            // Content Type ID is always reported as writable and Content Type
                            // always as read-only, whatever ReadOnlyField says for them.
                            if (displayName == "Content Type ID" || sData == "ContentTypeId")
                            {
                                xmlDataString1 = Boolean.FalseString.ToString();
                            }
                            else if (displayName == "Content Type" || sData == "ContentType")
                            {
                                xmlDataString1 = Boolean.TrueString.ToString();
                            }
                            else
                            {
                                xmlDataString1 = field.ReadOnlyField.ToString();
                            }
                        }

                        if (xmlDataString1 != null)
                        {
                            xmlDataString.AppendFormat("<Field_{0}_ReadOnlyField>{1}</Field_{2}_ReadOnlyField>", numFieldsAccessed, xmlDataString1, numFieldsAccessed);
                        }
                        else
                        {
                            continue;
                        }
                    }
                    catch (System.Exception)
                    {
                    }

                    //////////////////////////////////////////////////////
                    // Retrieving if the field is reorderable or not.
                    //////////////////////////////////////////////////////
                    try
                    {
                        xmlDataString1 = field.Reorderable.ToString();
                        if (xmlDataString1 != null)
                        {
                            xmlDataString.AppendFormat("<Field_{0}_Reorderable>{1}</Field_{2}_Reorderable>", numFieldsAccessed, xmlDataString1, numFieldsAccessed);
                        }
                        else
                        {
                            continue;
                        }
                    }
                    catch (System.Exception)
                    {
                    }

                    //////////////////////////////////////////////////////
                    // Retrieving if the field is required or not.
                    //////////////////////////////////////////////////////
                    try
                    {
                        xmlDataString1 = field.Required.ToString();
                        if (xmlDataString1 != null)
                        {
                            xmlDataString.AppendFormat("<Field_{0}_Required>{1}</Field_{2}_Required>", numFieldsAccessed, xmlDataString1, numFieldsAccessed);
                        }
                        else
                        {
                            continue;
                        }
                    }
                    catch (System.Exception)
                    {
                    }

                    //////////////////////////////////////////////////////
                    // Retrieving the IME mode of the field.
                    //////////////////////////////////////////////////////
                    try
                    {
                        // IMEMode is lower-cased; a null IMEMode throws and leaves the tag out.
                        xmlDataString1 = field.IMEMode.ToLower();
                        if (xmlDataString1 != null)
                        {
                            xmlDataString.AppendFormat("<Field_{0}_IMEMode>{1}</Field_{2}_IMEMode>", numFieldsAccessed, xmlDataString1, numFieldsAccessed);
                        }
                        else
                        {
                            continue;
                        }
                    }
                    catch (System.Exception)
                    {
                    }

                    // Advances only for fields that got this far, so indexes run without gaps.
                    numFieldsAccessed++;
                }

                /////////////////////////////////////////////////////
                // Retrieve the all day flag for
                // event and meeting lists
                /////////////////////////////////////////////////////
                if (m_otherList.BaseTemplate == SPListTemplateType.Events || m_otherList.BaseTemplate == SPListTemplateType.Meetings)
                {
                    try
                    {
                        if (spThisListItemVersion != null)
                        {
                            // fAllDayEvent is read as text; if the read fails allDayEvent stays
                            // empty.
                            allDayEvent = spThisListItemVersion["fAllDayEvent"].ToString();
                        }
                        else
                        {
                            allDayEvent = m_otherListItem["fAllDayEvent"].ToString();
                        }
                    }
                    catch
                    {
                        // either have all day no time..
                    }
                }
                if (allDayEvent == "True")
                {
                    // Both branches append the held-back start and end values at their recorded
                    // indexes, so the all-day text does not change the output. With EventDate as
                    // field 5, Field_5_Value appears after all fields and before TotalFields.
                    if (setStartTimeMeeting)
                    {
                        xmlDataString.AppendFormat("<Field_{0}_Value>{1}</Field_{2}_Value>", startTimeMeetingIndex, SPEncode.HtmlEncode(startTimeMeeting.ToString()), startTimeMeetingIndex);
                    }
                }
                else
                {
                    if (setStartTimeMeeting)
                    {
                        xmlDataString.AppendFormat("<Field_{0}_Value>{1}</Field_{2}_Value>", startTimeMeetingIndex, SPEncode.HtmlEncode(startTimeMeeting.ToString()), startTimeMeetingIndex);
                    }
                }

                if (allDayEvent == "True")
                {
                    if (setEndTimeMeeting)
                    {
                        xmlDataString.AppendFormat("<Field_{0}_Value>{1}</Field_{2}_Value>", endTimeMeetingIndex, SPEncode.HtmlEncode(endTimeMeeting.ToString()), endTimeMeetingIndex);
                    }
                }
                else
                {
                    if (setEndTimeMeeting)
                    {
                        xmlDataString.AppendFormat("<Field_{0}_Value>{1}</Field_{2}_Value>", endTimeMeetingIndex, SPEncode.HtmlEncode(endTimeMeeting.ToString()), endTimeMeetingIndex);
                    }
                }

                // TotalFields equals the number of fields written, one more than the highest index
                // used.
                xmlDataString.AppendFormat("<TotalFields>{0}</TotalFields>", numFieldsAccessed.ToString());
                ////////////////////////////////////////////////////////////////////////
                // Retrieving the moderator status for 2007 files.
                ////////////////////////////////////////////////////////////////////////
                BackupListItemModerationInfo(ref xmlDataString, ref m_otherListItem);

                // Audience tags follow the moderation tags written just above and close the field
                // section.
                BackupAudienceList(ref xmlDataString, ref m_otherListItem);
                /////////////////////////////////////////////////////
                // Backup attachments
                /////////////////////////////////////////////////////
                try
                {
                    // Lists without attachment support throw here, which leaves numAttachments at
                    // 0.
                    numAttachments = m_otherListItem.Attachments.Count;
                }
                catch (System.Exception)
                {
                    //  there are list types that dont support attachment, 
                    // hence the exception is not a problem...
                }
                // Galleries and document libraries back up the item's file instead of attachments,
                // so an attachment on such an item is treated as an error.
                if (IsSupportedGallery(m_otherList.BaseTemplate) || m_otherList.BaseType == SPBaseType.DocumentLibrary)
                {
                    bBackupAttachments = true;
                    if (numAttachments > 0)
                    {
                        errExceptionMsg = String.Format("Error: Attachment found. Catalog List type '{0}' cannot have attachments.", m_otherList.BaseTemplate.ToString());
                        return -1;
                    }
                }
                if (numAttachments > 0)
                {
                    UInt64 currentSize = 0;

                    // UrlPrefix is the folder URL of the item's attachments; each attachment file
                    // is fetched by prefix plus name.
                    String attachFolder = m_otherListItem.Attachments.UrlPrefix;
                    for (int iAttach = 0; iAttach < numAttachments; iAttach++)
                    {
                        SPFile spAttachFile = m_otherListItem.ParentList.ParentWeb.GetFile(attachFolder + m_otherListItem.Attachments[iAttach]);
                        // The first pass sizes the buffer: each attachment needs its length plus 4
                        // bytes of prefix. Attachments of 10 and 20 bytes need 38 bytes, laid out
                        // as [4][10][4][20].
                        currentSize += (UInt64)(spAttachFile.Length + 4);
                    }
                    fileData = new byte[currentSize];
                    currentSize = 0;
                    for (int iAttach = 0; iAttach < numAttachments; iAttach++)
                    {
                        SPFile spAttachFile = m_otherListItem.ParentList.ParentWeb.GetFile(attachFolder + m_otherListItem.Attachments[iAttach]);
                        xmlDataString.AppendFormat("<Attachment_{0}_Name>{1}</Attachment_{2}_Name>", iAttach, spAttachFile.Name.ToString(), iAttach);
                        xmlDataString.AppendFormat("<Attachment_{0}_Size>{1}</Attachment_{2}_Size>", iAttach, spAttachFile.Length, iAttach);

                        // The prefix is the length as an unsigned 32-bit value, in the machine's
                        // byte order as produced by BitConverter.
                        Byte[] fileSize = BitConverter.GetBytes((UInt32)spAttachFile.Length);

                        if (iAttach == 0)
                        {
                            // The first attachment starts at offset 0; both branches advance
                            // currentSize by the prefix length and then by the content length.
                            fileSize.CopyTo(fileData, 0);
                            currentSize += (UInt64)fileSize.Length;

                            Byte[] temp = spAttachFile.OpenBinary();
                            temp.CopyTo(fileData, fileSize.Length);
                            currentSize += (UInt64)temp.Length;
                            fileSize = null;
                            temp = null;
                        }
                        else
                        {
                            // Offsets are cast to int for CopyTo, which limits the buffer to the
                            // int range.
                            fileSize.CopyTo(fileData, (int)currentSize);
                            currentSize += (UInt64)fileSize.Length;

                            Byte[] temp = spAttachFile.OpenBinary();
                            temp.CopyTo(fileData, (int)currentSize);
                            currentSize += (UInt64)temp.Length;
                            fileSize = null;
                            temp = null;
                        }
                    }
                }
                else
                {
                    //-----------------------------------------------
                    //  Determine the dummy variable in the record
                    //  which is 'N/A'
                    //-----------------------------------------------
                    System.Text.UnicodeEncoding encoding1 = new System.Text.UnicodeEncoding();
                    // 'N/A' in UTF-16 is 6 bytes, so the placeholder record is a 4-byte prefix
                    // holding 6 followed by those 6 bytes, 10 bytes in total.
                    Byte[] fileSize = encoding1.GetBytes("N/A");
                    Byte[] temp = BitConverter.GetBytes((UInt32)fileSize.Length);
                    fileData = new byte[temp.Length + fileSize.Length];
                    /////////////////////////////////////////////////
                    // Copying the file size, and file content.
                    /////////////////////////////////////////////////
                    temp.CopyTo(fileData, 0);

                    fileSize.CopyTo(fileData, temp.Length);
                    fileSize = null;
                    temp = null;
                }

                xmlDataString.AppendFormat("<TotalAttachments>{0}</TotalAttachments>", numAttachments);
                xmlDataString.Append("</FileMetaData>");

                /////////////////////////////////////////////////
                // Copying the File meta-data
                /////////////////////////////////////////////////
                System.Text.UnicodeEncoding encoding2 = new System.Text.UnicodeEncoding();
                // UnicodeEncoding.GetBytes yields UTF-16 little-endian without a byte order mark,
                // so the prefix holds the byte count, twice the character count: a 100-character
                // block gets prefix 200.
                Byte[] metadataFileSize = encoding2.GetBytes(xmlDataString.ToString());
                Byte[] tmp1 = BitConverter.GetBytes((UInt32)metadataFileSize.Length);
                fileMetaData = new byte[tmp1.Length + metadataFileSize.Length];

                //////////////////////////////////////////////////////////////
                // Actual Copying of the file meta-data with the lead-size
                // appended..
                //////////////////////////////////////////////////////////////
                tmp1.CopyTo(fileMetaData, 0);
                metadataFileSize.CopyTo(fileMetaData, tmp1.Length);

                if (bBackupAttachments)
                {
                    try
                    {
                        // For galleries and document libraries fileData is replaced by the item's
                        // file content, read through OpenBinary twice, once for the length and
                        // once for the copy.
                        fileData = new byte[m_otherListItem.File.OpenBinary().Length];
                        m_otherListItem.File.OpenBinary().CopyTo(fileData, 0);
                    }
                    catch (System.IO.FileNotFoundException e)
                    {
                        e.ToString();
                        // A file absent from the database yields an empty fileData and a return of
                        // 0 with a message; itemAttributes is not set on this path.
                        fileData = new byte[0];

                        metadataFileSize = null;
                        tmp1 = null;
                        xmlDataString = null;
                        errExceptionMsg = "file is not found in the Database";
                        return 0;
                    }
                }

                ////////////////////////////////////////////////////////
                // Delimiting the Item in the log with a Record
                // Seperator
                ////////////////////////////////////////////////////////
                Byte[] itemByteArray = { 0x12 };
                System.Text.Encoding asciiEnc = System.Text.Encoding.ASCII;
                // Turns the single byte 0x12 into a one-character string through ASCII decoding;
                // that character separates the parts of itemAttributes.
                char[] asciiChars = new char[asciiEnc.GetCharCount(itemByteArray, 0, itemByteArray.Length)];
                asciiEnc.GetChars(itemByteArray, 0, itemByteArray.Length, asciiChars, 0);
                String itemSeperator = new String(asciiChars);
                /////////////////////////////////////////////////////////
                // Retrieving the name of the item..
                /////////////////////////////////////////////////////////
                if (m_otherList.BaseTemplate == SPListTemplateType.DiscussionBoard)
                {
                    // Discussion items take the display name here, replacing any Title value.
                    name = m_otherListItem.DisplayName;
                }

                // replace '\' with '|'
                name = name.Replace('\\', '|');


                // 2007 LIST SIMPLIFICATION: Candidate profiles...
                // special items may have NO Title!!
                if ((m_otherListItem.ParentList.BaseTemplate).ToString() == "772" && name == "N/A")
                {
                    // get candidate name only..
                    try
                    {
                        // Used only for template 772 items still named N/A: the Candidate value's
                        // text after the first '#', so '3;#name' gives 'name'.
                        name = (m_otherListItem["Candidate"]).ToString();
                        int indexName = name.IndexOf('#');
                        if (indexName != -1)
                        {
                            name = name.Substring(indexName + 1);
                        }
                    }
                    catch
                    {
                    }
                }
                else
                {
                    if (name == "N/A")
                    {
                        try
                        {
                            // Other items still named N/A try the Title value from the version or
                            // the item; null or empty falls back to N/A.
                            if (spThisListItemVersion != null)
                            {
                                name = (spThisListItemVersion["Title"]).ToString();
                            }
                            else
                            {
                                name = (m_otherListItem["Title"]).ToString();
                            }
                        }
                        catch
                        {
                        } // sometimes there is no title... e.g. user information...

                        if (name == null || name == "")
                        {
                            name = "N/A";
                        }
                    }
                }

                /////////////////////////////////////////////////////////
                // Setting ItemAttributes with Item version, GUID and size.
                /////////////////////////////////////////////////////////
                if (m_otherListItem.ParentList.EnableVersioning)
                {
                    // Only the major part of the label is used: '3.2' gives '3', '4' stays '4'.
                    // spThisListItemVersion is non-null here because a null version with
                    // versioning on already returned -1.
                    string versionLabel = spThisListItemVersion.VersionLabel;
                    int majorVersionPosition = spThisListItemVersion.VersionLabel.IndexOf('.');
                    if (majorVersionPosition > 0)
                    {
                        versionLabel = spThisListItemVersion.VersionLabel.Substring(0, majorVersionPosition);
                    }

                    // Layout: version, author, name, size, joined by the 0x12 character; size is
                    // fileData plus fileMetaData length, e.g. 10 + 210 gives 220.
                    itemAttributes = String.Format("{0}{1}{2}{3}{4}{5}{6}", versionLabel, itemSeperator, author, itemSeperator, name, itemSeperator, fileData.Length + fileMetaData.Length);
                }
                else
                {
                    // Without versioning the version part is the literal '-1!'.
                    itemAttributes = String.Format("-1!{0}{1}{2}{3}{4}{5}", itemSeperator, author, itemSeperator, name, itemSeperator, fileData.Length + fileMetaData.Length);
                }

                ////////////////////////////////
                // Clean temporary memory
                ////////////////////////////////
                itemByteArray = null;
                asciiChars = null;
                itemSeperator = null;
                metadataFileSize = null;
                tmp1 = null;
                xmlDataString = null;
            }
            catch (System.Exception e)
            {
                // Any exception not handled above returns -1 with the full exception text.
                errExceptionMsg = e.ToString();

                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Types accepted by the base class pass first; this class adds the master page, solution
        /// and theme catalogs, which BackupOtherListItem then backs up by file content like
        /// document libraries.
        /// </summary>
        protected override bool IsSupportedGallery(Microsoft.SharePoint.SPListTemplateType iType)
        {
            ////////////////////////////////////
            // check for common lib types
            // like docs and pics
            ////////////////////////////////////
            if (base.IsSupportedGallery(iType))
                return true;
            /////////////////////////////////////////
            // check for special lib types
            // e.g. catalogs
            /////////////////////////////////////////
            switch (iType)
            {
                case Microsoft.SharePoint.SPListTemplateType.MasterPageCatalog:
                case Microsoft.SharePoint.SPListTemplateType.SolutionCatalog:
                case Microsoft.SharePoint.SPListTemplateType.ThemeCatalog:
                    return true;
            }
            ////////////////////////////////////
            // not supported...
            ////////////////////////////////////
            return false;
        }

        ////////////////////////////////////////////////////////////////////////////
        // This method was migrated to C#. This method checks if the virtual server
        // is a 2007 version virtual server or not.
        ////////////////////////////////////////////////////////////////////////////
        public override System.Boolean Is2007VirtualServer(String sVirtualServer)
        {
            // True when sVirtualServer is null or empty, or equals the Default-zone URL of a
            // non-administration web application; false otherwise and on any exception.
            try
            {
                // ContentService is read before the empty check, so an exception from it returns
                // false even for an empty name.
                Microsoft.SharePoint.Administration.SPWebApplicationCollection sp2k7WebApllicationCollection = Microsoft.SharePoint.Administration.SPWebService.ContentService.WebApplications;
                if (sVirtualServer == null || sVirtualServer.Length == 0)
                {
                    return true;
                }
                foreach (Microsoft.SharePoint.Administration.SPWebApplication sp2k7WebApplication in sp2k7WebApllicationCollection)
                {
                    if (sp2k7WebApplication != null && !sp2k7WebApplication.IsAdministrationWebApplication)
                    {
                        String applicationName = sp2k7WebApplication.GetResponseUri(Microsoft.SharePoint.Administration.SPUrlZone.Default).ToString();
                        // Case-sensitive comparison; the string must match the GetResponseUri
                        // output exactly.
                        if (applicationName.CompareTo(sVirtualServer) == 0)
                        {
                            return true;
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                e.ToString();
                return false;
            }
            return false;
        }

        protected override void GetRegionalSettings(ref System.String errExceptionMsg, ref System.Text.StringBuilder xmlDataString)
        {
            // RegionalSettings is read outside the try, so an exception there reaches the caller
            // without a message. Inside, the base settings are written first, then seven further
            // settings; a failure sets errExceptionMsg and rethrows to the caller.
            Microsoft.SharePoint.SPRegionalSettings spRegionalSettings = m_spWeb.RegionalSettings;

            try
            {
                base.GetRegionalSettings(ref errExceptionMsg, ref xmlDataString);

                //--------------------------------------
                //  2007 Only settings
                //--------------------------------------
                String data = spRegionalSettings.AlternateCalendarType.ToString();
                // Each value is written as its ToString text without encoding, one tag per
                // setting.
                xmlDataString.AppendFormat("<AlternateCalendarType>{0}</AlternateCalendarType>", data);

                data = spRegionalSettings.FirstDayOfWeek.ToString();
                xmlDataString.AppendFormat("<FirstDayOfWeek>{0}</FirstDayOfWeek>", data);

                data = spRegionalSettings.FirstWeekOfYear.ToString();
                xmlDataString.AppendFormat("<FirstWeekOfYear>{0}</FirstWeekOfYear>", data);

                data = spRegionalSettings.ShowWeeks.ToString();
                xmlDataString.AppendFormat("<ShowWeeks>{0}</ShowWeeks>", data);

                data = spRegionalSettings.WorkDayEndHour.ToString();
                xmlDataString.AppendFormat("<WorkDayEndHour>{0}</WorkDayEndHour>", data);

                data = spRegionalSettings.WorkDays.ToString();
                xmlDataString.AppendFormat("<WorkDays>{0}</WorkDays>", data);

                data = spRegionalSettings.WorkDayStartHour.ToString();
                xmlDataString.AppendFormat("<WorkDayStartHour>{0}</WorkDayStartHour>", data);




            }
            catch (System.Exception e)
            {
                String sErrException = String.Format("Error Reading Regional Settings information for website '{0}'.\n\n", m_spWeb.Url);
                errExceptionMsg = sErrException + e.ToString();
                // The same exception object is rethrown after errExceptionMsg has been set.
                throw e;
            }
        }
        public override bool checkIsV2DocumentLibrary()
        {
            // Always false; the matching setter ignores its argument, so this never changes.
            return false;
        }

        public override void setIsV2DocumentLibrary(bool bIsV2DocumentLibrary)
        {
            // Ignores the argument; checkIsV2DocumentLibrary keeps returning false.
            return;
        }

        public override Int32 getNoOfFilesInV2DocumentLibrary()
        {
            // Always 0, and the matching setter ignores its value.
            return 0;
        }

        public override void setNoOfFilesInV2DocumentLibrary(Int32 nNoOfFilesInV2DocumentLibrary)
        {
            return;
        }

        public override String GetDocumentLibName()
        {
            // Always the empty string.
            return "";
        }

        /// <summary>
        /// Writes how a sub-web appears in its parent's navigation: its place in the parent's quick
        /// launch (as heading or under a heading), its place in the parent's top navigation bar and
        /// the UseShared flag. Root webs get only WebNavigationProperties False. The tree view flag
        /// is written for both, with its errors ignored; any other failure sets sErrException and
        /// is rethrown. Returns true when it completes.
        /// </summary>
        protected override bool GetWebNavigationProperties(ref Microsoft.SharePoint.SPWeb oWeb, ref System.Text.StringBuilder sXmlDataString, ref System.String sErrException)
        {
            Microsoft.SharePoint.Navigation.SPNavigationNode parentNode = null;

            try
            {
                if (oWeb.IsRootWeb == false)
                {
                    sXmlDataString.Append("<WebNavigationProperties>True</WebNavigationProperties>");

                    bool bIsHeader = false;
                    String sHeader = "";
                    // InParentWebQuickLaunch fills parentNode, bIsHeader and sHeader; on a match
                    // parentNode is the node that links to this web.
                    if (InParentWebQuickLaunch(oWeb, out parentNode, out bIsHeader, out sHeader, ref sErrException))
                    {
                        sXmlDataString.Append("<InParentQuickLaunch>True</InParentQuickLaunch>");

                        if (bIsHeader == true)
                        {
                            sXmlDataString.AppendFormat("<QuickLaunchIsHeader>{0}</QuickLaunchIsHeader>", "True");
                            // parentNode is non-null here because the search returns true only
                            // after setting it.
                            sXmlDataString.AppendFormat("<QuickLaunchTitle>{0}</QuickLaunchTitle>", parentNode.Title);
                            sXmlDataString.AppendFormat("<QuickLaunchIsExternal>{0}</QuickLaunchIsExternal>", parentNode.IsExternal.ToString());
                            sXmlDataString.AppendFormat("<QuickLaunchIsVisible>{0}</QuickLaunchIsVisible>", parentNode.IsVisible.ToString());
                        }
                        else
                        {
                            sXmlDataString.AppendFormat("<QuickLaunchIsHeader>{0}</QuickLaunchIsHeader>", "False");
                            // For a child node the header title is the heading it sits under.
                            sXmlDataString.AppendFormat("<QuickLaunchHeaderTitle>{0}</QuickLaunchHeaderTitle>", sHeader);
                            sXmlDataString.AppendFormat("<QuickLaunchTitle>{0}</QuickLaunchTitle>", parentNode.Title);
                            sXmlDataString.AppendFormat("<QuickLaunchIsExternal>{0}</QuickLaunchIsExternal>", parentNode.IsExternal.ToString());
                            sXmlDataString.AppendFormat("<QuickLaunchIsVisible>{0}</QuickLaunchIsVisible>", parentNode.IsVisible.ToString());
                        }
                    }
                    else
                    {
                        sXmlDataString.Append("<InParentQuickLaunch>False</InParentQuickLaunch>");
                    }

                    // Cleared before the second search, which sets it again through its out
                    // parameter.
                    parentNode = null;
                    if (InParentTopNavigationBar(oWeb, out parentNode, ref sErrException))
                    {
                        sXmlDataString.Append("<InParentTopNavigationBar>True</InParentTopNavigationBar>");

                        sXmlDataString.AppendFormat("<TopNavigationBarTitle>{0}</TopNavigationBarTitle>", parentNode.Title);
                        sXmlDataString.AppendFormat("<TopNavigationBarIsExternal>{0}</TopNavigationBarIsExternal>", parentNode.IsExternal.ToString());
                        sXmlDataString.AppendFormat("<TopNavigationBarIsVisible>{0}</TopNavigationBarIsVisible>", parentNode.IsVisible.ToString());
                    }
                    else
                    {
                        sXmlDataString.Append("<InParentTopNavigationBar>False</InParentTopNavigationBar>");
                    }

                    // UseShared tells whether the web inherits its parent's top navigation.
                    sXmlDataString.AppendFormat("<InheritNavigationWithParent>{0}</InheritNavigationWithParent>", oWeb.Navigation.UseShared.ToString());
                }
                else
                {
                    sXmlDataString.Append("<WebNavigationProperties>False</WebNavigationProperties>");
                }

                try
                {
                    //------------------------------------------
                    //  TreeView in 2007 contains a ArgumentNull exception..  
                    //  I am not sure why...
                    //------------------------------------------
                    String data = oWeb.TreeViewEnabled.ToString();
                    // Exceptions reading TreeViewEnabled are discarded and the IsTreeView tag is
                    // left out.
                    sXmlDataString.AppendFormat("<IsTreeView>{0}</IsTreeView>", data);
                }
                catch (System.Exception e)
                {
                    e.ToString();
                }
                return true;
            }
            catch (System.Exception e)
            {
                String sError = String.Format("Error getting navigational information for website '{0}'.\n\n", m_spWeb.Url);
                // Replaces any message a helper already set with this method's prefix plus the
                // exception text.
                sErrException = sError + e.ToString();
                throw e;
            }
        }

        /// <summary>
        /// Searches the parent web's quick launch for a node whose URL is exactly this web's
        /// server-relative URL plus '/default.aspx', headings first, then their children. Web
        /// '/sites/a/sub' matches '/sites/a/sub/default.aspx' but not '/sites/a/sub/'. A heading
        /// match sets bIsHeader true and sHeader to its title; a child match sets sHeader to the
        /// parent heading's title. Exceptions set sErrException and are rethrown, including the one
        /// a root web causes through its null ParentWeb.
        /// </summary>
        protected bool InParentWebQuickLaunch(Microsoft.SharePoint.SPWeb oWeb, out Microsoft.SharePoint.Navigation.SPNavigationNode webNode, out bool bIsHeader, out String sHeader, ref System.String sErrException)
        {
            webNode = null;
            bIsHeader = false;
            sHeader = "";
            try
            {
                Microsoft.SharePoint.Navigation.SPNavigationNodeCollection quickLaunch = oWeb.ParentWeb.Navigation.QuickLaunch;
                if (quickLaunch == null)
                {
                    return false;
                }

                foreach (Microsoft.SharePoint.Navigation.SPNavigationNode node in quickLaunch)
                {
                    if (node.Url == oWeb.ServerRelativeUrl + "/default.aspx")
                    {
                        webNode = node;
                        bIsHeader = true;
                        sHeader = node.Title;
                        return true;
                    }

                    Microsoft.SharePoint.Navigation.SPNavigationNodeCollection children = node.Children;
                    foreach (Microsoft.SharePoint.Navigation.SPNavigationNode child in children)
                    {
                        if (child.Url == oWeb.ServerRelativeUrl + "/default.aspx")
                        {
                            bIsHeader = false;
                            webNode = child;
                            sHeader = node.Title;
                            return true;
                        }
                    }
                }
                return false;
            }
            catch (System.Exception e)
            {
                String sError = String.Format("Error checking if website '{0}' is in quickLaunch of Parent web.", m_spWeb.Url);
                sErrException = sError + e.ToString();
                throw e;
            }
        }

        /// <summary>
        /// Checks only the top-level nodes of the parent's top navigation bar, using the same exact
        /// URL rule as InParentWebQuickLaunch.
        /// </summary>
        protected bool InParentTopNavigationBar(Microsoft.SharePoint.SPWeb oWeb, out Microsoft.SharePoint.Navigation.SPNavigationNode webNode, ref System.String sErrException)
        {
            webNode = null;

            try
            {
                Microsoft.SharePoint.Navigation.SPNavigationNodeCollection nodeCollection = oWeb.ParentWeb.Navigation.TopNavigationBar;
                if (nodeCollection == null)
                {
                    return false;
                }

                foreach (Microsoft.SharePoint.Navigation.SPNavigationNode node in nodeCollection)
                {
                    if (node.Url == oWeb.ServerRelativeUrl + "/default.aspx")
                    {
                        webNode = node;
                        return true;
                    }
                }
                return false;
            }
            catch (System.Exception e)
            {
                String sError = String.Format("Error checking if website '{0}' is in quickLaunch of Parent web.", m_spWeb.Url);
                sErrException = sError + e.ToString();
                throw e;
            }
        }


        ////////////////////////////////////////////////////////////////////////////
        // This method was migrated to C#. This method backsup configured options
        // for SP-2007 list.
        ////////////////////////////////////////////////////////////////////////////
        protected override void GetMiscellaneousProperties(ref System.String xmlDataString, Microsoft.SharePoint.SPList list)
        {
            //--------------------------------------------
            //  Email enabled settings
            //--------------------------------------------
            try
            {
                // A failure reading EnableAssignToEmail is logged at level 3 and the tag left out.
                xmlDataString = xmlDataString + "<EnableAssignToEmail>" + list.EnableAssignToEmail.ToString() + "</EnableAssignToEmail>";
            }
            catch (System.Exception e)
            {
                EvEventLogger.Instance.DebugLvl(3, EvEventLogger.Instance.GetMethodName(System.Reflection.MethodInfo.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodInfo.GetCurrentMethod().Name), e.ToString());
            }
        }


        ////////////////////////////////////////////////////////////////////////////
        // This method was migrated to C#. This method backup 2007 Anonymous
        // access information.
        ////////////////////////////////////////////////////////////////////////////
        protected override void BackupAnonymousProperties(ref Microsoft.SharePoint.SPWeb web, ref System.Text.StringBuilder xmlDataString)
        {
            // Writes AnonymousState and AnonymousPermMask64 as numbers, only when the web passed
            // in has unique permissions. That check reads the web argument while the values are
            // read from m_spWeb. Every failure is swallowed, so either tag can be absent.
            try
            {
                if (web.HasUniquePerm == false)
                    return;
                Int64 data;
                try
                {
                    // Enum values are cast to Int64 so they are written as numbers; a mask with
                    // the top bit set prints negative.
                    data = (Int64)m_spWeb.AnonymousState;
                    xmlDataString.AppendFormat("<AnonymousState>{0}</AnonymousState>", data);
                }
                catch (System.Exception)
                {
                }
                try
                {
                    data = (Int64)m_spWeb.AnonymousPermMask64;
                    xmlDataString.AppendFormat("<AnonymousPermMask64>{0}</AnonymousPermMask64>", data);
                }
                catch (System.Exception)
                {
                }
            }
            catch (System.Exception)
            {
                //SharePoint returns an unrecognized HRESULT due to OFFICEEXTENSIONS...
                //ignoring this catch..
                //  exceptions about properties are reasonable...
            }
        }

        protected override bool GetAuthenticationMode(ref System.Web.Configuration.AuthenticationMode authenticationMode, ref System.Boolean allowAnonymous, ref System.Boolean useBasicAuth, ref System.Boolean useIntegratedWindowsAuth, ref System.String errExceptionMsg)
        {
            try
            {
                // Starts from the root web of m_spSite and finds the alternate URL entry for its
                // URL, whose zone selects the IIS settings that give the authentication mode.
                Microsoft.SharePoint.SPWeb webRoot = m_spSite.RootWeb;
                Microsoft.SharePoint.Administration.SPWebApplication webApp = webRoot.Site.WebApplication;
                Microsoft.SharePoint.Administration.SPAlternateUrl altURL = webApp.AlternateUrls[webRoot.Url];
                // The anonymous and Windows sub-options come from
                // SPIisSettings.CreateFromExistingWebSite for the application name, not from the
                // zone's settings.
                Microsoft.SharePoint.Administration.SPIisSettings webAppIISSettings = Microsoft.SharePoint.Administration.SPIisSettings.CreateFromExistingWebSite(webApp.Name);
                authenticationMode = webApp.IisSettings[altURL.UrlZone].AuthenticationMode;
                allowAnonymous = webAppIISSettings.AllowAnonymous;
                // Basic and integrated flags are set only in Windows mode; otherwise the caller's
                // values stay as passed.
                if (System.Web.Configuration.AuthenticationMode.Windows == authenticationMode)
                {
                    useBasicAuth = webAppIISSettings.UseBasicAuthentication;
                    useIntegratedWindowsAuth = webAppIISSettings.UseWindowsIntegratedAuthentication;
                }
            }
            catch (System.Exception e)
            {
                // The message is followed directly by the stack trace, with no separator between
                // them.
                errExceptionMsg = e.Message;
                errExceptionMsg = errExceptionMsg + e.StackTrace;
                return false;
            }
            return true;
        }

        ////////////////////////////////////////////////////////////////////////////
        // This method was migrated to C#. This method backs up the meta-data of the 
        // history version of a 2007 file. 
        ////////////////////////////////////////////////////////////////////////////
        protected override bool GetVersionMetaDataUsingOMAPI(ref string errExceptionMsg, ref System.Text.StringBuilder xmlDataString)
        {
            // Builds the FileMetaData block for one historical version of a document, m_spVersion,
            // with field values taken from m_spListItemVersion when that is set. Returns false
            // with a message for versions in plain lists and on any exception outside the
            // per-field handling; problems with a single field only drop that field.
            try
            {
                // DO NOT CHANGE THE ITEMS or ORDER of the ITEMS of this file or style file without notifying the UI by email

                // Version History - if backed up means there was a version history entry for this entry
                //  - this is always the last version, in version history
                //                  - if the main entry's last version number is not same as the last version number in version history
                //                      - the main entry contains an un-versioned copy, and needs to be backed up separately
                System.String sVersionHistoryID = GetVersionString(m_spVersion);


                // VersionHistoryID is the version label from GetVersionString, e.g. '1.0'.
                string xmlDataString1 = "<FileMetaData><VersionHistoryID>" + sVersionHistoryID + "</VersionHistoryID>";
                xmlDataString.Append(xmlDataString1);
                xmlDataString.Append(@"<UseOmApi>true</UseOmApi>");
                xmlDataString.Append("<SPVersion>" + this.GetSPVersion().ToString() + "</SPVersion>");
                xmlDataString.AppendFormat("<ParentFileName>{0}</ParentFileName>", m_spVersion.File.Name);

                // Default for list types not named in the switch.
                string sParentListType = "Document Library";
                switch (m_currentListType)
                {
                    case (int)GenericListTypes.DOC_LIBRARY:
                        sParentListType = "Document Library";
                        break;
                    case (int)GenericListTypes.WIKIPAGELIB:
                        sParentListType = "Wiki Page Library";
                        break;
                    case (int)GenericListTypes.TRANSLATION_MANAGEMENT_LIBRARY:
                        sParentListType = "Translation Management Library";
                        break;
                    case (int)GenericListTypes.SLIDE_LIBRARY:
                        sParentListType = "Slide Library";
                        break;
                    case (int)GenericListTypes.PAGES_LIBRARY:
                        sParentListType = "Pages Library";
                        break;
                    case (int)GenericListTypes.REPORT_LIBRARY:
                        sParentListType = "Report Library";
                        break;
                    case (int)GenericListTypes.DATACONNECTION_LIBRARY:
                        sParentListType = "Data Connection Library";
                        break;
                    case (int)GenericListTypes.PICTURE_LIBRARY:
                        sParentListType = "Picture Library";
                        break;
                    case (int)GenericListTypes.XMLFORM:
                        sParentListType = "XmlForm Library";
                        break;
                    case (int)GenericListTypes.HOMEPAGE_LIBRARY:
                        sParentListType = "HomePageLibrary";
                        break;
                    case (int)GenericListTypes.KNOWLEDGE_BASE:
                        sParentListType = "KnowledgeBase";
                        break;
                    case (int)GenericListTypes.LIST:
                        {
                            // Plain lists stop here with false; version metadata is produced only
                            // for the library types above.
                            sParentListType = m_currentOtherListTypeName;
                            // need additional work when there is versioning support for other lists
                            errExceptionMsg = String.Format("Error: Version History backup isn't for List type '{0}'", sParentListType);
                            return false;
                        }
                }

                xmlDataString.AppendFormat("<ParentListType>{0}</ParentListType>", sParentListType);

                xmlDataString.Append("<FileType>" + "DocumentFromVersionHistory" + "</FileType>");




                // Times are written in their local form without conversion, whereas
                // BackupOtherListItem converts to UTC.
                System.DateTime timeFileCreated = m_spVersion.File.TimeCreated;
                System.DateTime timeLastModified = m_spVersion.Created;

                xmlDataString.AppendFormat("<TimeCreated>{0}</TimeCreated>", timeFileCreated.ToString());
                xmlDataString.AppendFormat("<TimeLastModified>{0}</TimeLastModified>", timeLastModified.ToString());

                // Stays NOT_AVAILABLE when CreatedBy is null or throws.
                String author = "NOT_AVAILABLE";
                try
                {
                    if (!(m_spVersion.CreatedBy == null))
                        author = m_spVersion.CreatedBy.LoginName;
                }
                catch (System.Exception)
                {
                    // simply ignore, for example, meeting series root 
                    // has not valid Author RectorID
                }
                xmlDataString.AppendFormat("<Author>{0}</Author>", author);
                try
                {
                    string checkInComment = m_spVersion.CheckInComment;
                    // A null comment writes no tag; a non-null one is HTML-encoded.
                    if (checkInComment != null)
                        xmlDataString.AppendFormat("<CheckinComment>{0}</CheckinComment>", SPEncode.HtmlEncode(checkInComment));
                }
                catch (System.Exception)
                {
                    // not very important
                }




                //////////////////////////////////////////////////////////////////////////
                // Archive the metadata associated with this file.
                //////////////////////////////////////////////////////////////////////////
                System.Collections.Hashtable list;
                // Properties is the version's property bag; for a key it lacks the indexer gives
                // null and ToString throws, so that tag is skipped.
                list = m_spVersion.Properties;
                Int32 count = list.Keys.Count;

                String varName = "vti_title";
                try
                {
                    string varValue = list[varName].ToString();
                    if (varValue != null)
                    {
                        xmlDataString.AppendFormat("<{0}>{1}</{2}>", varName, SPEncode.HtmlEncode(varValue), varName);
                    }
                }
                catch
                {
                }

                varName = "SPSDescription";
                try
                {
                    string varValue = list[varName].ToString();
                    if (varValue != null)
                    {
                        xmlDataString.AppendFormat("<{0}>{1}</{2}>", varName, SPEncode.HtmlEncode(varValue), varName);
                    }
                }
                catch
                {
                }

                varName = "Owner";
                try
                {
                    string varValue = list[varName].ToString();
                    if (varValue != null)
                    {
                        xmlDataString.AppendFormat("<{0}>{1}</{2}>", varName, SPEncode.HtmlEncode(varValue), varName);
                    }
                }
                catch
                {
                }

                varName = "Status";
                try
                {
                    string varValue = list[varName].ToString();
                    if (varValue != null)
                    {
                        xmlDataString.AppendFormat("<{0}>{1}</{2}>", varName, SPEncode.HtmlEncode(varValue), varName);
                    }
                }
                catch
                {
                }

                varName = "vti_modifiedby";
                try
                {
                    string varValue = list[varName].ToString();
                    if (varValue != null)
                    {
                        xmlDataString.AppendFormat("<{0}>{1}</{2}>", varName, SPEncode.HtmlEncode(varValue), varName);
                    }
                }
                catch
                {
                }

                // Picture libraries add image date, keywords and description.
                if (m_currentListType == (int)GenericListTypes.PICTURE_LIBRARY)
                {
                    varName = "vti_imgdate";
                    try
                    {
                        string varValue = list[varName].ToString();
                        if (varValue != null)
                        {
                            DateTime dt = System.Convert.ToDateTime(varValue);
                            // Parsed under the current culture and rewritten in UTC using the
                            // server's local zone: 10:00 in a UTC+2 zone becomes 08:00.
                            varValue = dt.ToUniversalTime().ToString();
                            xmlDataString.AppendFormat("<{0}>{1}</{2}>", varName, SPEncode.HtmlEncode(varValue), varName);
                        }
                    }
                    catch
                    {
                    }

                    varName = "vti_keywords";
                    try
                    {
                        string varValue = list[varName].ToString();
                        if (varValue != null)
                        {
                            xmlDataString.AppendFormat("<{0}>{1}</{2}>", varName, SPEncode.HtmlEncode(varValue), varName);
                        }
                    }
                    catch
                    {
                    }

                    varName = "vti_description";
                    try
                    {
                        string varValue = list[varName].ToString();
                        if (varValue != null)
                        {
                            xmlDataString.AppendFormat("<{0}>{1}</{2}>", varName, SPEncode.HtmlEncode(varValue), varName);
                        }
                    }
                    catch
                    {
                    }
                }


                // One counter numbers both property-bag entries and regular fields, so indexes run
                // on without gaps: two bag entries get 0 and 1 and the next field 2.
                Int32 iCurrentField = 0;
                if (m_spListItemVersion != null)
                {
                    //*******************************************************************
                    // This is the full set of custom properties...										
                    for (int index = 0; index < m_spListItemVersion.Fields.Count; index++)
                    {
                        try
                        {
                            // Each field's tags are built in xmlDataString2 and appended only at
                            // the end, so a field skipped partway leaves no partial tags.
                            string xmlDataString2 = "";
                            var field = m_spListItemVersion.Fields[index];

                            // Read-only fields are never written here.
                            if (field.ReadOnlyField == true)
                                continue;

                            String sTitle = field.Title;
                            if (sTitle == null)
                                continue;

                            String sInternalName = field.InternalName;
                            if (sInternalName == null)
                                continue;



                            // The property bag field is recognised by title and internal name
                            // together, both compared upper-cased.
                            if (sTitle.ToUpper() == "PROPERTY BAG" && sInternalName.ToUpper() == "METAINFO")
                            {
                                String sMetaInfo = m_spListItemVersion[field.InternalName].ToString();
                                if (sMetaInfo.Length == 0)
                                    continue;

                                System.Collections.ArrayList arrProp = new System.Collections.ArrayList(50);
                                // ParsePropertyBagProperties fills arrProp with
                                // PropertyInformation entries; a non-zero result skips the whole
                                // bag.
                                if (ParsePropertyBagProperties(ref errExceptionMsg, sMetaInfo, arrProp) != 0)
                                {
                                    // failed to parse properties
                                    continue;
                                }

                                for (int iPropCount = 0; iPropCount < arrProp.Count; iPropCount++)
                                {
                                    ///////////////////////////////////////////////////////////////////////////
                                    // Property Bag is present in all the lists.  To allow the lookup fields to 
                                    // be restored properly, the readonly fields of the lists are to be skipped from backup.
                                    ///////////////////////////////////////////////////////////////////////////
                                    if (((SPDocInterface.PropertyInformation)arrProp[iPropCount]).IsReadonly == true)
                                    {
                                        // Read-only bag entries are skipped.
                                        continue;
                                    }

                                    ///////////////////////////////////////////////////////////////////////
                                    // Properties that are fields of the list are backed up as fields;
                                    // only the wiki field and properties that are no fields are taken
                                    // from the metainfo.
                                    ///////////////////////////////////////////////////////////////////////
                                    try
                                    {
                                        // A bag entry whose name resolves to a field of the
                                        // version is skipped, since the field loop covers it;
                                        // wikifield is always kept, and names that do not resolve
                                        // throw, fall through the catch and are written.
                                        if (((SPDocInterface.PropertyInformation)arrProp[iPropCount]).Name.ToLower() != "wikifield")
                                        {
                                            var propertyInfo = m_spListItemVersion.Fields[((SPDocInterface.PropertyInformation)arrProp[iPropCount]).Name];
                                            String sPropertyTitle = propertyInfo.Title;
                                            continue;
                                        }
                                    }
                                    catch
                                    {
                                    }
                                    ///////////////////////////////////////////////////////////////////////


                                    xmlDataString2 = String.Format("<Field_{0}_Title>{1}</Field_{0}_Title>", iCurrentField, SPEncode.HtmlEncode(((SPDocInterface.PropertyInformation)arrProp[iPropCount]).Name));
                                    // Bag entries carry an FPRPC_Type tag in place of Type and
                                    // InternalName.
                                    xmlDataString2 = xmlDataString2 + String.Format("<Field_{0}_FPRPC_Type>{1}</Field_{0}_FPRPC_Type>", iCurrentField, SPEncode.HtmlEncode(((SPDocInterface.PropertyInformation)arrProp[iPropCount]).Type));
                                    if (((SPDocInterface.PropertyInformation)arrProp[iPropCount]).Value != null)
                                    {
                                        // Entries with a null value are dropped and do not advance
                                        // the index.
                                        xmlDataString2 = xmlDataString2 + String.Format("<Field_{0}_Value>{1}</Field_{0}_Value>", iCurrentField, SPEncode.HtmlEncode(((SPDocInterface.PropertyInformation)arrProp[iPropCount]).Value));
                                        iCurrentField = iCurrentField + 1;
                                        xmlDataString.Append(xmlDataString2);
                                    }
                                }

                                // The bag field itself is never written as a field.
                                continue;
                            }

                            if (sInternalName == "WikiField")
                            {
                                // WikiField is written with the title WikiField whatever its
                                // display title is.
                                sTitle = "WikiField";
                            }

                            xmlDataString2 = String.Format("<Field_{0}_Title>{1}</Field_{2}_Title>", iCurrentField, SPEncode.HtmlEncode(sTitle), iCurrentField);
                            xmlDataString2 = xmlDataString2 + String.Format("<Field_{0}_InternalName>{1}</Field_{2}_InternalName>", iCurrentField, SPEncode.HtmlEncode(sInternalName), iCurrentField);


                            //////////////////////////////////////////////////////
                            // Retrieving description of the field
                            //////////////////////////////////////////////////////
                            String sDescription = field.Description;
                            if (sDescription != null)
                            {
                                xmlDataString2 = xmlDataString2 + String.Format("<Field_{0}_Description>{1}</Field_{2}_Description>", iCurrentField, SPEncode.HtmlEncode(sDescription), iCurrentField);
                            }

                            String sType = field.Type.ToString();

                            // Skip if type is not supported
                            if (!IsSupportedProppertyType(sType))
                            {
                                // IsSupportedProppertyType decides from the type name; unsupported
                                // types are dropped with nothing appended.
                                continue;
                            }

                            xmlDataString2 = xmlDataString2 + String.Format("<Field_{0}_Type>{1}</Field_{2}_Type>", iCurrentField, sType, iCurrentField);
                            try
                            {
                                if (m_spListItemVersion[field.InternalName] == null)
                                {
                                    // skip empty properties, 
                                    // other wise SharePoint console creates a property automatically
                                    // requiring a restart to clean the property....																				
                                    continue;
                                }
                            }
                            catch (System.Exception e)
                            {
                                e.ToString();
                                continue;
                            }

                            if (sType.ToUpper() == "DATETIME")
                            {
                                DateTime dtValue = System.Convert.ToDateTime(m_spListItemVersion[field.InternalName].ToString());
                                // DateTime values are converted from the web's regional time zone
                                // to UTC, so 10:00 in a UTC+2 zone is written as 08:00.
                                dtValue = m_spListItemVersion.ListItem.ParentList.ParentWeb.RegionalSettings.TimeZone.LocalTimeToUTC(dtValue);

                                xmlDataString2 = xmlDataString2 + String.Format("<Field_{0}_Value>{1}</Field_{2}_Value>", iCurrentField, SPEncode.HtmlEncode(dtValue.ToString()), iCurrentField);
                            }
                            else
                            {
                                xmlDataString2 = xmlDataString2 + String.Format("<Field_{0}_Value>{1}</Field_{2}_Value>", iCurrentField, SPEncode.HtmlEncode(m_spListItemVersion[field.InternalName].ToString()), iCurrentField);
                            }
                            iCurrentField = iCurrentField + 1;
                            xmlDataString.Append(xmlDataString2);
                        }
                        catch
                        {
                        }
                    }
                    // Written only when m_spListItemVersion is set; without it the block carries
                    // no field tags and no TotalFields tag.
                    xmlDataString.AppendFormat("<TotalFields>{0}</TotalFields>", iCurrentField.ToString());
                }

                EvEventLogger.Instance.DebugLvl(3, EvEventLogger.Instance.GetMethodName(System.Reflection.MethodInfo.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodInfo.GetCurrentMethod().Name), "Retrieved Meta Info using OM API.");
                xmlDataString.Append("</FileMetaData>");
            }
            catch (System.Exception e)
            {
                // Tags appended before the failure stay in the builder when false is returned.
                errExceptionMsg = e.ToString();
                return false;
            }

            return true;
        }


    };

}
