/*
 * Runs a SharePoint administration page that lists the content databases of a chosen web
 * application with their RBS state and lets an administrator submit RBS settings for databases not
 * yet enabled. Picking a web application rebuilds the table in webAppSelector_ContextChange and
 * stores the Table control and the application name in session state under "tb" and "webApp". On
 * postback, button_Click reads that stored table back to find each row's text boxes and their
 * posted values. It then hands the complete rows to BririVio.AddListfromGui and starts the timer
 * job named "CVSP RBS Timer Job". The row builders share the counter i, which numbers control IDs
 * and indexes the newest row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Administration;
using DalreDex;
using CVSPUtilsNamespace;
using System.Drawing;
using System.Web.UI.WebControls;

namespace CVSPRBSWebPart.Layouts.CVSPRBSWebPart
{
    public class RBSWebPart : Microsoft.SharePoint.WebControls.LayoutsPageBase
    {
        protected Microsoft.SharePoint.WebControls.WebApplicationSelector webAppSelector;
        protected System.Web.UI.WebControls.Table table;
		protected System.Web.UI.WebControls.TableHeaderRow TableHeaderRow1;
        protected System.Web.UI.WebControls.Label TextHelp;
        protected System.Web.UI.WebControls.Button button;
        protected System.Web.UI.WebControls.Button CancelButton;
        /// <summary>
        /// Row counter shared by all row builders; each builder increments it once per appended
        /// row. It starts at 1 so that table.Rows[i] in CreateTableRow reaches the row just added
        /// while row 0 stays the header, which button_Click also skips.
        /// </summary>
        int i = 1;
        protected void Page_Load(Object sender, EventArgs eventArgs)
        {
            webAppSelector.ClearSelectionText = "Clear Selection";
            webAppSelector.NoSelectionText = "No Selection";
            // Handlers wired in code are not kept between requests, so they are attached on every
            // load, postbacks included, before ASP.NET raises the click events.
            button.Click += new System.EventHandler(this.button_Click);
            CancelButton.Click += new System.EventHandler(this.CancelButton_Click);
        }

        protected void webAppSelector_ContextChange(Object e, EventArgs eventArgs)
        {
            // The sender is the selector that raised the event; this local shadows the field of
            // the same name.
            WebApplicationSelector webAppSelector = (WebApplicationSelector)e;
            table.Visible = true;

            // Session entries are cleared before the lookup, so if it throws, button_Click finds
            // no table and submits nothing.
            this.Session["tb"] = null;
            this.Session["webApp"] = null;
            BririVio c = new BririVio();

            int total = 0;

            List<RBSProperties> sList = c.DatabaseListforWeb(webAppSelector.CurrentName);
            bool Restartrequired = false;
            foreach (RBSProperties rbsp in sList)
            {
                string dbName = rbsp.sDatabaseName;
                RBSType dType = rbsp.bRBSEnabled;
                // Others rows get a two-cell error row, which button_Click later recognises by
                // having fewer than four cells.
                if (dType == RBSType.Others)
                {
                    CreateTableRowError(dbName);
                    continue;
                }
                Dictionary<string, string> Progress = new Dictionary<string, string>();

                if (rbsp.StatusList != null)
                {
                    foreach (string key in rbsp.StatusList.Keys)
                    {
                        Progress[key] = rbsp.StatusList[key];
                        // The match is exact and case-sensitive; one "Running" entry in any
                        // database is enough to make the page refresh itself.
                        if (Progress[key] == "Running")
                        {
                            Restartrequired = true;
                        }
                    }
                }
                if (dType == RBSType.Pelvevel)
                {
                    // total counts the Pelvevel databases. With exactly one, the red restart
                    // warning appears; with zero or two it does not.
                    total++;
                    CreateReadOnlyTableRow(dbName, rbsp.nMinimumBlobStorageSize.ToString(),rbsp.sRBSCacheLocation, Progress);
                }
                else
                {
                    //Not_installed or FOREIGN
                    CreateTableRow(dbName, rbsp.sDatabaseServer, Progress);
                }
            }

            if(total == 1)
            {
                TextHelp.ForeColor = Color.Red;
                TextHelp.Text = "Please Restart the Timer Services on all front end webservers before configuring the next database.";
            }
            // The live Table object is kept so the submit handler can read the controls' ClientIDs
            // and map them to posted form fields.
            this.Session["tb"] = table;
            this.Session["webApp"] = this.webAppSelector.CurrentName;
            string url = base.Request.Url.AbsoluteUri;
            if (Restartrequired)
            {
                // The page renders with the current table first, then the browser reloads it.
                Page.Response.AddHeader("Refresh", "0; url=" + url);
            }
        }



        /// <summary>
        /// Builds a fully disabled row for a database that is already RBS enabled. The checked,
        /// disabled box is the marker button_Click uses to skip this row, and the IDs "cb", "tb",
        /// "tbloc" and "tbtest" carry the current counter.
        /// </summary>
        private bool CreateReadOnlyTableRow(string sDatabaseName, string sBlobSize, string sBlobLocation, Dictionary<string, string> sSuccess)
        {
            TableRow newTableRow = new TableRow();
            TableCell newTableCell = new TableCell();

            newTableCell.Text = sDatabaseName;
            newTableRow.Cells.Add(newTableCell);
            newTableCell = new TableCell();

            newTableCell.Text = "RBS Enabled";
            CheckBox checkBox = new CheckBox();
            checkBox.Checked = true;
            checkBox.Enabled = false;
            checkBox.ID = string.Format("cb{0}", i.ToString());
            checkBox.AutoPostBack = false;
            newTableCell.Controls.Add(checkBox);
            newTableRow.Cells.Add(newTableCell);
            newTableCell = new TableCell();
            newTableCell.Text = "Minimum Blob storage size (KB)";
            TextBox textBox = new TextBox();
            textBox.ID = string.Format("tb{0}", i.ToString());
            textBox.TextMode = TextBoxMode.SingleLine;
            textBox.Style["align"] = "center";
            textBox.Text = sBlobSize;
            textBox.Enabled = false;
            textBox.Width = Unit.Pixel(50);
            newTableCell.Controls.Add(textBox);
            newTableRow.Cells.Add(newTableCell);
            newTableCell = new TableCell();

            textBox = new TextBox();
            textBox.ID = string.Format("tbloc{0}", i.ToString());
            textBox.TextMode = TextBoxMode.SingleLine;
            textBox.Text = sBlobLocation;
            textBox.Enabled = false;
            textBox.Width = Unit.Pixel(150);
            newTableCell.Controls.Add(textBox);
            newTableRow.Cells.Add(newTableCell);
            newTableCell = new TableCell();
            textBox = new TextBox();
            textBox.ID = string.Format("tbtest{0}", i.ToString());
            textBox.TextMode = TextBoxMode.MultiLine;
            // The status box gets one visible row per status entry. For example, an entry "Srv1"
            // with value "Done" adds the text "\n Srv1\tDone", so the text always starts with a
            // newline.
            textBox.Rows = sSuccess.Count;
            string textStr = "";
            foreach (string s in sSuccess.Keys)
            {
                textStr = textStr + "\n " + s + "\t" + sSuccess[s];
            }
            textBox.Text = textStr;
            textBox.Enabled = false;
            textBox.Width = Unit.Pixel(250);
            newTableCell.Controls.Add(textBox);
            newTableRow.Cells.Add(newTableCell);
            table.Rows.Add(newTableRow);
            i++;
            return true;
        }
        /// <summary>
        /// Adds a row with the database name and an italic message spanning the other three
        /// columns. It still advances i so later row indexes stay aligned.
        /// </summary>
        private bool CreateTableRowError(string text)
        {
            TableRow newTableRow = new TableRow();
            TableCell newTableCell = new TableCell();
            newTableCell.Text = text;
            newTableRow.Cells.Add(newTableCell);
            newTableCell = new TableCell();
            newTableCell.Font.Italic = true;
            newTableCell.Text = "Error Text for Thirdparty Rbs provider";
            newTableCell.ColumnSpan = 3;
            newTableRow.Cells.Add(newTableCell);
            table.Rows.Add(newTableRow);
            i++;
            return true;
        }

        /// <summary>
        /// Collects settings for every editable row that posted both a blob size and a cache
        /// location. It saves them through BririVio, triggers the timer job, then redirects back to
        /// the page whatever the outcome.
        /// </summary>
        protected void button_Click(Object sender, EventArgs eventArgs)
        {
            string logFolder = "c:\\bririvio.log";
            // The logger is set up before the try block so the catch below can record any failure.
            CVSPLogger.Initialize(logFolder, "BririVio", "Jordan", "10.0", 1, 5, 5000, true);
            // Get the form control
            System.Collections.Specialized.NameValueCollection formField = base.Request.Form;
            StringBuilder buffer = new StringBuilder();

            // Get the table from web page using session state
            Table t = (Table)this.Session["tb"];
            string webApp = (string)this.Session["webApp"];
            List<RBSProperties> toUpdate = new List<RBSProperties>();
          
            string url = base.Request.Url.AbsoluteUri;
            String textBoxId = "";
            try
            {
                if (t != null)
                {

                    // Loop through each row in the table and get the CheckBox and
                    // TextBox controls from cells
                    
                    buffer.Append(webApp);
                    buffer.Append("<br>");
                    // Index 0 is the header row, so data rows start at 1.
                    for (int index = 1; index < t.Rows.Count; index++)
                    {
                        TableRow r = t.Rows[index];
                        string databaseName = r.Cells[0].Text;
                        // Error rows have two cells. Here the matching error row is appended to
                        // the page's own table, not to the session copy t.
                        if (r.Cells.Count < 4)
                        {
                            CreateTableRowError(databaseName);
                            continue;
                        }

                        CheckBox cb = (CheckBox)r.Cells[1].Controls[0];
                        // The state read here comes from the stored table, not from the posted
                        // form.
                        if (cb.Checked && cb.Enabled == false)
                        //Continue if cb is checked and disabled, which means the row is already RBS enabled
                        {
                            continue;
                        }

                        RBSProperties rbsprops = new RBSProperties();
                        rbsprops.sDatabaseName = databaseName;
                        // Defaults make an incomplete row recognisable: literal 0 converts to the
                        // first RBSType value.
                        rbsprops.nMinimumBlobStorageSize = 0;
                        rbsprops.bRBSEnabled = 0;
                        rbsprops.sRBSCacheLocation = "";
                        rbsprops.sWebApplicaton = webApp;

                        int m = 0;
                        if (r.Cells[2] != null)
                        {
                            TableCell cell1 = r.Cells[2];
                            if (cell1 != null)
                            {
                                textBoxId = cell1.Controls[0].ClientID;
                                if (!String.IsNullOrEmpty(textBoxId))
                                {
                                    // Form field names use "$" where ClientIDs use "_", so for
                                    // example "a_b_3" is looked up as "a$b$3". Fields that were
                                    // still disabled in the browser are not submitted and read as
                                    // null here.
                                    textBoxId = textBoxId.Replace("_", "$");
                                    if (!String.IsNullOrEmpty(formField[textBoxId]))
                                    {
                                        m++;
                                        // A non-numeric value makes Convert.ToInt64 throw. The
                                        // exception goes to the catch, so no row in this submit is
                                        // saved.
                                        rbsprops.nMinimumBlobStorageSize = Convert.ToInt64(formField[textBoxId]);
                                    }
                                }
                            }
                        }
                        if (t.Rows[index].Cells[3] != null)
                        {
                            TableCell cell1 = t.Rows[index].Cells[3];
                            if (cell1 != null)
                            {
                                textBoxId = cell1.Controls[0].ClientID;
                                if (!String.IsNullOrEmpty(textBoxId))
                                {
                                    textBoxId = textBoxId.Replace("_", "$");
                                    if (!String.IsNullOrEmpty(formField[textBoxId]))
                                    {
                                        m++;
                                        rbsprops.sRBSCacheLocation = formField[textBoxId];
                                    }
                                }
                            }
                        }
                        // m counts the fields found, and only rows with both a size and a location
                        // are queued. A row with just a size gives m == 1 and is dropped.
                        if (m == 2)
                        {
                            toUpdate.Add(rbsprops);
                            buffer.Append(rbsprops.nMinimumBlobStorageSize.ToString());
                            buffer.Append(" | " + rbsprops.sRBSCacheLocation);
                            buffer.Append("<br>");
                        }
                        
                    }
                }
                if (toUpdate.Count > 0)
                {
                    BririVio c = new BririVio();
                    
                    // Uses the server of the first content database of the local central
                    // administration web application as the place where CreateDatabaseTables runs.
                    string locations = SPAdministrationWebApplication.Local.Sites.WebApplication.ContentDatabases[0].Server;
                    CVSPRBSQuerries.CreateDatabaseTables(locations);
                    
                    c.AddListfromGui(toUpdate);
                    SPFarm farm = SPFarm.Local;

                    // Every job definition whose display name matches is started, so duplicates
                    // would all run.
                    foreach (SPJobDefinition jobDef in farm.TimerService.JobDefinitions)
                    {
                        if (jobDef.DisplayName == "CVSP RBS Timer Job")
                        {
                            jobDef.RunNow();
                        }
                    }
                }
            }
            catch (Exception e)
            {
               CVSPLogger.Debug("button_Click", "Exception {0}", e.ToString()); ;
            }
            // Runs outside the try. The second argument ends the response, and the GET that
            // follows rebuilds the page from a fresh request.
            Page.Response.Redirect(url, true);

        }


        protected void CancelButton_Click(Object sender, EventArgs eventArgs)
        {

            // Get the complete URL for current request.
            string url = base.Request.Url.AbsoluteUri;
            int index = url.LastIndexOf("://") + 3; ;

            //Search for a forwardslash starting at index of current pointer
            int endIndex = url.IndexOf("/", index);

            //Get Base of site
            url = url.Substring(0, endIndex);
            Page.Response.Redirect(url, true);
        }

        /// <summary>
        /// Builds an editable row for a database without RBS. The size and location boxes start
        /// disabled and are only submitted once client script enables them. The size box's ID is
        /// the bare counter, unlike "tb{i}" in the read-only row.
        /// </summary>
        TableRow CreateTableRow(String sDatabase, string sDatabaseServer, Dictionary<string, string> sSuccess)
        {
            TableRow newTableRow = new TableRow();

            // Create table cell, add text style, and add it to table row
            TableCell newTableCell = new TableCell();
            newTableCell.Text = sDatabase;
            newTableRow.Cells.Add(newTableCell);

            // Create table cell, add check box, and add it to table row
            newTableCell = new TableCell();
            newTableCell.Text = "RBS Enabled";
            CheckBox checkBox = new CheckBox();
            checkBox.Checked = false;
            checkBox.ID = string.Format("cb{0}", i.ToString());
            checkBox.AutoPostBack = false;
            newTableCell.Controls.Add(checkBox);
            newTableRow.Cells.Add(newTableCell);

            // Create table cell, add text box, and add it to table row
            newTableCell = new TableCell();
            newTableCell.Text = "Minimum Blob storage size (KB)";
            TextBox textBox = new TextBox();
            textBox.ID = string.Format("{0}", i.ToString());
            textBox.TextMode = TextBoxMode.SingleLine;
            textBox.Style["align"] = "center";
            textBox.Enabled = false;
            textBox.Width = Unit.Pixel(50);

            // The client-side isNumberKey handler filters keystrokes. The server still parses the
            // value with Convert.ToInt64.
            textBox.Attributes["onkeypress"] = "return isNumberKey(event)";
            newTableCell.Controls.Add(textBox);
            newTableRow.Cells.Add(newTableCell);

            // Create table cell, add text box, and add it to table row
            newTableCell = new TableCell();
            newTableCell.Text = "UNC RBS Cachelocation";
            textBox = new TextBox();
            textBox.ID = string.Format("tbloc{0}", i.ToString());
            textBox.TextMode = TextBoxMode.SingleLine;

            textBox.Enabled = false;
            textBox.Width = Unit.Pixel(150);
            newTableCell.Controls.Add(textBox);
            newTableRow.Cells.Add(newTableCell);

            // Create table cell, add text box, and add it to table row
            newTableCell = new TableCell();
            textBox = new TextBox();
            textBox.ID = string.Format("tbtest{0}", i.ToString());
            textBox.TextMode = TextBoxMode.MultiLine;
            textBox.Rows = sSuccess.Count;

            string textStr = "";
            foreach (string s in sSuccess.Keys)
            {
                textStr = textStr + "\n " + s + "\t" + sSuccess[s];
            }

            textBox.Text = textStr;
            textBox.Enabled = false;
            textBox.Width = Unit.Pixel(350);
            newTableCell.Controls.Add(textBox);
            newTableRow.Cells.Add(newTableCell);

            table.Rows.Add(newTableRow);

            ((CheckBox)table.Rows[i].Cells[1].Controls[0]).Attributes["onclick"] = "javascript:oncall('"
                + table.Rows[i].Cells[2].Controls[0].ClientID
                + "','"
                + table.Rows[i].Cells[3].Controls[0].ClientID
                + "','"
                + table.Rows[i].Cells[1].Controls[0].ClientID
                + "','"
                + table.Rows[i].Cells[4].Controls[0].ClientID
                + "')";
            i++;
            return newTableRow;
        }
    }
}
