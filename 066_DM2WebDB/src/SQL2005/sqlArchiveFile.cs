/*
 * Sends a batch of archive-file rows to SQL Server in one stored-procedure call, passing the whole
 * DataTable as a table-valued parameter. The caller gets true when there was nothing to send or
 * when sqlBase.doCommand reports success.
 */
using System;
using DM2WebLib.Utils;
using System.Data.SqlClient;
using System.Data;
using DM2WebLib;
using System.Data.Common;

namespace DM2WebDB.SQL2005
{
    internal class sqlArchiveFile : sqlBase
    {
        internal sqlArchiveFile()
        {
            
        }

        internal bool AddInvalidArchiveFilesToDM2DB(DataTable tblItems)
        {
            EvDebugDM2Wrapper ev = LogUtil.getLogger();
            bool bContinue = false; ;            
            try
            {
                // A null or empty table skips the database entirely and counts as success.
                if (tblItems != null && tblItems.Rows.Count > 0)
                {

                    String cmdstr = "sp_dm2_AddPunedArchFile";
                    SqlCommand cmd = new SqlCommand(cmdstr);
                    SqlParameter param1 = cmd.Parameters.AddWithValue("@tblInvalidArchFiles", tblItems);
                    // Structured plus TypeName makes SQL Server read tblItems as the user-defined
                    // table type dbo.ArchFileType, so the table's columns must line up with that
                    // type's definition.
                    param1.SqlDbType = System.Data.SqlDbType.Structured;
                    param1.TypeName = "dbo.ArchFileType";
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;
                    bContinue = sqlBase.doCommand(cmd);
                }
                else
                {
                    bContinue = true;                    
                }
            }
            catch (Exception e)
            {
                // An exception leaves bContinue at false, so the method returns false after
                // logging.
                ev.logException("sqlArchiveFile::AddInvalidArchiveFilesToDM2DB()", e);
            }
            return bContinue;
        }
    }
}
