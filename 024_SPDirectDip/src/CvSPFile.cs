/*
 * Holds where a document lives (site, web, list and item GUIDs plus its content database) and the
 * metadata of one of its versions, and reads that version's bytes. GetFileContent reads from disk
 * when m_sSetupPath is set, and otherwise runs a query from CDirectAccessQuery through the shared
 * SQL connection. Callers set the identity fields through a constructor, the version fields
 * through SetAllDocVersionMembers, and the setup path directly, all before asking for content.
 * Failures return false or null and leave a message for GetError.
 */
using System;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.IO;
using Microsoft.Win32;

using SPSQLConnection;

namespace SPDirectDip
{
    /*********************************************************/
    /* Class to hold file document source                    */
    /*********************************************************/
    public class CvSPFile
    {
        #region " Members "

        //Various GUIDs needed by this object
        public Guid m_gSiteGuid;
        public Guid m_gWebGuid;
        public Guid m_gListGuid;
        /// <summary>
        /// Name of the database whose sp_executesql runs the content query. The parameterless
        /// constructor leaves it empty, so that constructor alone is not enough to read content
        /// from the database.
        /// </summary>
        private string m_sContentDB;

        //Various items of the document itself
        public Guid m_gItemGuid;
        public Guid m_gParentGuid;
        /// <summary>
        /// Size is kept as text, but GetFileContent converts it with Convert.ToInt32 on the
        /// database path. Non-numeric or empty text there throws, and the call returns false.
        /// </summary>
        public string m_s_nSize;
        public string m_sName;
        /// <summary>
        /// In GetFileContent, a true value here (or in m_bIsAttachment) selects the stream query
        /// keyed by m_iLevel instead of the version query keyed by m_nVersion.
        /// </summary>
        public bool m_bIsCurrent;		// deprecated with SP2007 doc flavour change.
        public Int16 m_iLevel;			// deprecated too - need to remove all usage
                                        // better to replace it with nMajorVersion and nMinorVersion both.
        public Int32 m_nVersion;
        public string m_s_dtTimeCreated;
        public Int32 m_nDocFlags;
        public string m_sCheckinComment;
        public string m_s_nDraftOwnerId;
        /// <summary>
        /// No constructor sets this flag, so it stays false unless a caller assigns it. When true
        /// it sends the read down the same path as a current document.
        /// </summary>
        public bool m_bIsAttachment;

        //SP 2007 doc data

        //SP 2007 source : virus status (available in SP 2007 Source)
        private string m_s_nVirusVendorID = "";     //int
        private string m_s_nVirusStatus = "";       //int
        private string m_sVirusInfo = "";           //string


        //SP 2007 Destination : Setup Path for Source Files in Migration
        // refer to msdn article for SP2K3 setup path.
        // http://msdn2.microsoft.com/en-us/library/ms473060.aspx
        public string m_sSetupPath = "";



        //Error message for last error occurred
        private string m_sError;

        #endregion

        #region " Constructors "

        /// <summary>
        /// Empty constructor.
        /// </summary>
        public CvSPFile()
        {
            // Fields not listed here (name, version, flags, comment) keep the language defaults.
            // m_iLevel starts at -1.
            m_gSiteGuid = Guid.Empty;
            m_gWebGuid = Guid.Empty;
            m_gListGuid = Guid.Empty;
            m_sContentDB = "";
            m_gItemGuid = Guid.Empty;
            m_gParentGuid = Guid.Empty;
            m_s_nSize = "";
            m_iLevel = -1;
        }

        /// <summary>
        /// </summary>
        /// <param name="gSiteGuid"></param>
        /// <param name="gWebGuid"></param>
        /// <param name="gListGuid"></param>
        /// <param name="sContentDB"></param>
        /// <param name="gItemGuid"></param>
        /// <param name="gParentGuid"></param>
        /// <param name="s_nSize"></param>
        public CvSPFile(Guid gSiteGuid, Guid gWebGuid, Guid gListGuid, string sContentDB,
                        Guid gItemGuid, Guid gParentGuid, string s_nSize, string sName, bool bIsCurrent,
                        Int32 nVersion, Int16 iLevel, Int32 nDocFlags, string sCheckinComment)
        {
            // Copies the identity and version arguments as given. The creation time, draft owner
            // and virus fields stay unset until SetAllDocVersionMembers runs.
            this.m_gSiteGuid = gSiteGuid;
            this.m_gWebGuid = gWebGuid;
            this.m_gListGuid = gListGuid;
            this.m_sContentDB = sContentDB;
            this.m_gItemGuid = gItemGuid;
            this.m_gParentGuid = gParentGuid;
            this.m_s_nSize = s_nSize;
            this.m_sName = sName;
            this.m_bIsCurrent = bIsCurrent;
            this.m_nVersion = nVersion;
            this.m_iLevel = iLevel;
            this.m_nDocFlags = nDocFlags;
            this.m_sCheckinComment = sCheckinComment;
        }

        #endregion

        #region " Public Accessors to Private Members "

        /// <summary>
        /// Returns Error Message for last error occured.
        /// </summary>
        /// <returns></returns>
        public string GetError()
        {
            // m_sError is never cleared in this class, so the text describes the most recent
            // failure and means something only after a call has returned false or null.
            return m_sError;
        }

        /// <summary>
        /// Overwrites every version-specific field in one call, including m_nVersion, m_iLevel and
        /// m_s_nSize, which decide how and what GetFileContent reads next.
        /// </summary>
        public void SetAllDocVersionMembers(
            Int32 nVersion, string s_dtTimeCreated, Int32 nDocFlags, string s_nSize, string sCheckinComment,
            Int16 iLevel, string s_nDraftOwnerId, string s_nVirusVendorID, string s_nVirusStatus, string sVirusInfo)
        {
            this.m_nVersion = nVersion;
            this.m_s_dtTimeCreated = s_dtTimeCreated;
            this.m_nDocFlags = nDocFlags;
            this.m_s_nSize = s_nSize;
            this.m_sCheckinComment = sCheckinComment;
            this.m_iLevel = iLevel;
            this.m_s_nDraftOwnerId = s_nDraftOwnerId;
            this.m_s_nVirusVendorID = s_nVirusVendorID;
            this.m_s_nVirusStatus = s_nVirusStatus;
            this.m_sVirusInfo = sVirusInfo;
        }

        #endregion



        #region " PRIVATE Methods "

        //
        //  Read setup path from teh registry. Advantage : The installtion drive doesn't have to be 'C'.
        //  references:
        //  http://blogs.msdn.com/sharepointdev/archive/2007/08/10/reading-sharepoint-2007-registry-values-from-code-why-we-need-this-and-how-to-do-it.aspx
        //
        public string ReadSPTemplatePath()
        {
            // This full path appears only in the error message. The actual lookup opens the same
            // key relative to the LocalMachine hive.
            string strpath = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Office Server\12.0\TemplatePath";
            RegistryKey localMachineHiveReg = Registry.LocalMachine;
            RegistryKey sp2007Reg = localMachineHiveReg.OpenSubKey(@"SOFTWARE\Microsoft\Office Server\12.0");
            // A missing key returns null without setting m_sError.
            if (sp2007Reg == null) return null;
            try
            {
                // Windows registry value names are case-insensitive, so the upper-cased name finds
                // TemplatePath. A missing value gives null. A value that is not a string throws on
                // the cast and ends up in the catch.
                return (string)sp2007Reg.GetValue("TemplatePath".ToUpper());
            }
            catch
            {
                m_sError = "Failed to read [" + strpath + "].";
                return null;
            }
        }
        #endregion
        
        #region " Public FILE Methods "

        /// <summary>
        /// <para>Get the content for this file from SP2003 content database.</para>
        /// <para>Returns:</para>
        /// <para>true:  if content was sucessfully read</para>
        /// <para>false: if there was a problem reading any files.</para>
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        public bool GetFileContent(ref byte[] content)
        {
            // The content starts as null, so the early failure returns hand back no bytes.
            content = null;
            DataSet oDataSet = null;

            try
            {
                // SP2007 : using Setup Path attribute 
                if (m_sSetupPath != "")
                {
                    string phyfilename = "";
                    // A path without a colon is treated as relative and appended to the registry
                    // template path with plain concatenation, no separator added. For example,
                    // "D:\T" and "\Layouts\a.gif" give "D:\T\Layouts\a.gif".
                    if (m_sSetupPath.IndexOf(':') == -1)
                    {
                        // Try to retrieve path from Registry.
                        phyfilename = ReadSPTemplatePath();
                        // If the template path cannot be read, the method returns false. m_sError
                        // is set only when the registry read threw.
                        if (phyfilename != null)
                            phyfilename = phyfilename + m_sSetupPath;
                        else
                            return false;
                    }
                    else
                        // Means full path was available in the source.
                        phyfilename = m_sSetupPath;

                    // Everything from the first '|' onward is dropped. For example, "C:\T\a.xml|7"
                    // becomes "C:\T\a.xml".
                    if (phyfilename.IndexOf('|') != -1)
                    {
                        phyfilename = phyfilename.Substring(0, (phyfilename.IndexOf('|')));
                    }

                    // The bytes are returned exactly as they are stored in the file on disk.
                    content = File.ReadAllBytes(phyfilename);

                    // The disk branch returns the file's bytes without comparing their length with
                    // m_s_nSize.
                    return true;
                }

                string sSqlStatement = "";
                string sDeclarations = "";
                // Current documents and attachments are read through the stream query by item and
                // level. Older versions go through the version query by item and version number.
                if (m_bIsCurrent || m_bIsAttachment)
                {
                    // CDirectAccessQuery supplies both the SQL text and its parameter
                    // declarations. The same statement text reappears in the row-count error
                    // message.
                    CDirectAccessQuery.GetFileContent_AllDocStreams(out sSqlStatement, out sDeclarations);

                    SqlCommand oSqlCommand = new SqlCommand();
                    oSqlCommand.CommandType = CommandType.StoredProcedure;
                    // The call runs the content database's own sp_executesql. The database name is
                    // bracketed with each ']' doubled, so "my]db" becomes "[my]]db]" and stays one
                    // identifier.
                    oSqlCommand.CommandText = "[" + this.m_sContentDB.Replace("]", "]]") + "]" + ".dbo.sp_executesql";
                    // The first two parameters carry the statement and its declarations. The
                    // remaining ones supply the item GUID and either the level or the version.
                    SqlParameter oParameter1 = new SqlParameter("@statement", SqlDbType.NVarChar);
                    oParameter1.Value = sSqlStatement;
                    oSqlCommand.Parameters.Add(oParameter1);
                    SqlParameter oParameter2 = new SqlParameter("@Declarations", SqlDbType.NVarChar);
                    oParameter2.Value = sDeclarations;
                    oSqlCommand.Parameters.Add(oParameter2);
                    SqlParameter oParameter3 = new SqlParameter("@i_ItemGuid", SqlDbType.UniqueIdentifier);
                    oParameter3.Value = m_gItemGuid;
                    oSqlCommand.Parameters.Add(oParameter3);
                    // The level goes out as TinyInt, which holds 0 to 255.
                    SqlParameter oParameter4 = new SqlParameter("@i_Level", SqlDbType.TinyInt);
                    oParameter4.Value = m_iLevel;
                    oSqlCommand.Parameters.Add(oParameter4);

                    // The process-wide connection object runs the command and fills oDataSet. On
                    // failure, its own error text is copied into m_sError.
                    CSingletonSPSQLConnection oSPSQLConnection = CSingletonSPSQLConnection.GetInstance();
                    if (oSPSQLConnection.runCommand(oSqlCommand, ref oDataSet) == false)
                    {
                        m_sError = oSPSQLConnection.getErrorString();
                        return false;
                    }

                }
                else
                {
                    CDirectAccessQuery.GetFileContent_AllDocVersions(out sSqlStatement, out sDeclarations);

                    SqlCommand oSqlCommand = new SqlCommand();
                    oSqlCommand.CommandType = CommandType.StoredProcedure;
                    oSqlCommand.CommandText = "[" + this.m_sContentDB.Replace("]", "]]") + "]" + ".dbo.sp_executesql";
                    SqlParameter oParameter1 = new SqlParameter("@statement", SqlDbType.NVarChar);
                    oParameter1.Value = sSqlStatement;
                    oSqlCommand.Parameters.Add(oParameter1);
                    SqlParameter oParameter2 = new SqlParameter("@Declarations", SqlDbType.NVarChar);
                    oParameter2.Value = sDeclarations;
                    oSqlCommand.Parameters.Add(oParameter2);
                    SqlParameter oParameter3 = new SqlParameter("@i_ItemGuid", SqlDbType.UniqueIdentifier);
                    oParameter3.Value = m_gItemGuid;
                    oSqlCommand.Parameters.Add(oParameter3);
                    // On this path the version number replaces the level as the selector.
                    SqlParameter oParameter4 = new SqlParameter("@i_Version", SqlDbType.Int);
                    oParameter4.Value = m_nVersion;
                    oSqlCommand.Parameters.Add(oParameter4);

                    CSingletonSPSQLConnection oSPSQLConnection = CSingletonSPSQLConnection.GetInstance();
                    if (oSPSQLConnection.runCommand(oSqlCommand, ref oDataSet) == false)
                    {
                        m_sError = oSPSQLConnection.getErrorString();
                        return false;
                    }
                }
                // Exactly one row is required. Zero rows or several rows both fail, with a message
                // quoting the statement.
                if (oDataSet.Tables[0].Rows.Count != 1)
                {
                    m_sError = "Query [" + sSqlStatement + "] return invalid no of rows.";
                    return false;
                }
                // The array sized from m_s_nSize is replaced by the next assignment, so the
                // returned length is that of the first column of the single row. m_s_nSize must
                // still parse as an Int32, or the call fails.
                content = new byte[Convert.ToInt32(m_s_nSize)];
                content = (byte[])oDataSet.Tables[0].Rows[0][0];
                return true;
            }
            catch (Exception ex)
            {
                // Any exception, such as a missing file, an unparsable size or a cast of a
                // non-binary column, becomes the stored message and a false result.
                m_sError = ex.Message;
                return false;
            }
            finally
            {
                // The data set is released on every exit. On the disk branch it is still null and
                // is skipped.
                if (oDataSet != null)
                {
                    oDataSet.Dispose();
                }
            }
        }
        #endregion
    }
}
