/*
 * Reads and writes application settings held in SQL Server. A setting record copied from a dbBase
 * is added or pruned through stored procedures, a setting is fetched by name, and two plain
 * queries report whether the database is flagged as an upgrade and which release is newest. Insert
 * and Delete work on the column values held by this object, so those values must be filled first
 * through the copy constructor or the indexer. Select, isUpgrade and GetCurrentRelease use no
 * object state. Failures in Insert and Delete are logged and returned as false.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using DM2WebLib;
using DM2WebLib.Utils;

namespace DM2WebDB.SQL2005
{
    sealed class sqlSetting : sqlBase
    {
        internal sqlSetting()
        { }

        /// <summary>
        /// Copies each non-null value of v whose key is a name in dmSetting.Columns.
        /// </summary>
        internal sqlSetting(dbBase v)
        {
            string[] cols = Enum.GetNames(typeof(dmSetting.Columns));
            foreach (string col in cols)
            {
                if (v[col] != null)
                    this[col] = v[col];
            }
        }

        internal bool Insert(DbConnection conn)
        {
            EvDebugDM2Wrapper logger = LogUtil.getLogger();
            try
            {
                SqlCommand cmd = new SqlCommand("sp_dm2_AddSetting");
                cmd.CommandType = CommandType.StoredProcedure;
                string[] cols = Enum.GetNames(typeof(dmSetting.Columns));
                foreach (string col in cols)
                {
                    if (this[col] != null)
                        cmd.Parameters.AddWithValue("@i_" + col, this[col]);
                }
                doCommand(cmd, conn);
            }
            catch (Exception ex)
            {
                logger.Error("sqlSetting::Insert", "Failed to execute the command [sp_dm2_AddSetting].");
                logger.Error("sqlSetting::Insert",
                             "Exception [{0}]. Error message ...\n\t{1}", ex.GetType(), ex.Message);
                logger.DebugLvl("sqlSetting::Insert", 3,
                                "Exception [{0}] stack trace \n{1}", ex.GetType(), ex.StackTrace);
                if (ex.InnerException != null)
                {
                    logger.Error("sqlSetting::Insert",
                                 "InnerException is [{0}]. Error message ...\n\t{1}", ex.InnerException.GetType(), ex.InnerException.Message);
                    logger.DebugLvl("sqlSetting::Insert", 3,
                                    "InnerException [{0}] stack trace \n{1}", ex.InnerException.GetType(), ex.InnerException.StackTrace);
                }
                return false;
            }

            return true;
        }

        internal bool Delete(DbConnection conn)
        {
            EvDebugDM2Wrapper logger = LogUtil.getLogger();
            try
            {
                SqlCommand cmd = new SqlCommand("sp_dm2_PruneSetting");
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@i_" + dmSetting.Columns.SettingName,
                    this[dmSetting.Columns.SettingName.ToString()]);
                doCommand(cmd, conn);
            }
            catch (Exception ex)
            {
                logger.Error("sqlSetting::Delete", "Failed to execute the command [sp_dm2_PruneSetting].");
                logger.Error("sqlSetting::Delete",
                             "Exception [{0}]. Error message ...\n\t{1}", ex.GetType(), ex.Message);
                logger.DebugLvl("sqlSetting::Delete", 3,
                                "Exception [{0}] stack trace \n{1}", ex.GetType(), ex.StackTrace);
                if (ex.InnerException != null)
                {
                    logger.Error("sqlSetting::Delete",
                                 "InnerException is [{0}]. Error message ...\n\t{1}", ex.InnerException.GetType(), ex.InnerException.Message);
                    logger.DebugLvl("sqlSetting::Delete", 3,
                                    "InnerException [{0}] stack trace \n{1}", ex.InnerException.GetType(), ex.InnerException.StackTrace);
                }
                return false;
            }
            return true;
        }

        internal DataTable Select(string settingName)
        {
            EvDebugDM2Wrapper logger = LogUtil.getLogger();
            // A null name is sent as an empty string, so the procedure always receives a value for
            // @i_SettingName.
            if (settingName == null) settingName = "";
            logger.DebugLvl("sqlSetting::Select", 5, "Received Parameters: settingName[{0}]",
                            settingName);

            SqlCommand cmd = new SqlCommand("sp_dm2_GetSetting");
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.AddWithValue("@i_SettingName", settingName);

            return doSelectCommand(cmd);
        }

        internal Boolean isUpgrade()
        {
            // Calls the database's scalar function dbo.isUpgrade and reads the single value it
            // returns.
            string cmd = "SELECT dbo.isUpgrade() AS IsUpgrade";
            DataTable cmdTable = doSafeSelect(cmd);
            // A null table, an empty table or a DBNull result all give false; otherwise any value
            // above zero is true, so 1 gives true while 0 or -1 give false.
            if (cmdTable != null && cmdTable.Rows.Count > 0)
            {
                object result = cmdTable.Rows[0][0];
                if (result != null && result != DBNull.Value)
                {
                    return Convert.ToInt32(result) > 0;
                }
            }

            return false;
        }

        internal DataTable GetCurrentRelease()
        {
            // Sorting by id descending and taking the first row yields the release with the
            // highest id, together with its release and id columns.
            return doSafeSelect("SELECT TOP 1 release, id FROM simAllGalaxyRel ORDER BY id desc");
        }
    }

}
