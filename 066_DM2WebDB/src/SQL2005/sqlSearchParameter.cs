/*
 * Moves search-parameter preference rows between a dbBase record and SQL Server stored procedures,
 * and reads the parameter list and a user's stored preferences back as DataTables. The copy
 * constructor pulls the dmSearchParamPreference columns out of another record so that Insert can
 * turn each set column into an @i_ parameter. The other methods build their commands directly from
 * their arguments. Execution goes through the sqlBase helpers doCommand, doSelectCommand and
 * doSafeSelect.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Data.Common;
using DM2WebLib;
using DM2WebLib.Utils;

namespace DM2WebDB.SQL2005
{
    sealed class sqlSearchParameter : sqlBase
    {
        internal sqlSearchParameter()
        {    }

        /// <summary>
        /// Copies only the columns named in dmSearchParamPreference.Columns, and only those whose
        /// value in v is non-null; other fields of v are ignored.
        /// </summary>
        internal sqlSearchParameter(dbBase v)
        {
            string[] cols = Enum.GetNames(typeof(dmSearchParamPreference.Columns));
            foreach (string col in cols)
            {
                if (v[col] != null)
                    this[col] = v[col];
            }
        }

        /// <summary>
        /// Returns true when the procedure ran without throwing, and false after logging the
        /// exception and any inner exception; stack traces are logged only at debug level 3.
        /// </summary>
        internal bool Insert(DbConnection conn)
        {
            EvDebugDM2Wrapper logger = LogUtil.getLogger();
            try
            {
                SqlCommand cmd = new SqlCommand("sp_dm2_AddSearchParamPreference");
                cmd.CommandType = CommandType.StoredProcedure;
                string[] cols = Enum.GetNames(typeof(dmSearchParamPreference.Columns));
                foreach (string col in cols)
                {
                    // Null columns send no parameter, so a column named Foo becomes @i_Foo only
                    // when it holds a value.
                    if (this[col] != null)
                        cmd.Parameters.AddWithValue("@i_" + col, this[col]);
                }
                doCommand(cmd, conn);
            }
            catch (Exception ex)
            {
                logger.Error("sqlSearchParameter::Insert", "Failed to execute the command [sp_dm2_AddSearchParamPreference].");
                logger.Error("sqlSearchParameter::Insert",
                             "Exception [{0}]. Error message ...\n\t{1}", ex.GetType(), ex.Message);
                logger.DebugLvl("sqlSearchParameter::Insert", 3,
                                "Exception [{0}] stack trace \n{1}", ex.GetType(), ex.StackTrace);
                if (ex.InnerException != null)
                {
                    logger.Error("sqlSearchParameter::Insert",
                                 "InnerException is [{0}]. Error message ...\n\t{1}", ex.InnerException.GetType(), ex.InnerException.Message);
                    logger.DebugLvl("sqlSearchParameter::Insert", 3,
                                    "InnerException [{0}] stack trace \n{1}", ex.InnerException.GetType(), ex.InnerException.StackTrace);
                }
                return false;
            }

            return true;
        }

        internal DataTable SelectSearchParameter()
        {
            EvDebugDM2Wrapper logger = LogUtil.getLogger();
            logger.DebugLvl("sqlSearchParameter::SelectSearchParameter", 5, "No Parameters Received.");

            // Plain text with no parameters, run through doSafeSelect rather than through a
            // SqlCommand.
            string cmdStr = "exec sp_dm2_GetSearchParameter ";
            return doSafeSelect(cmdStr);
        }

        internal DataTable SelectSearchParamPreference(int paramId, string userGuid)
        {
            EvDebugDM2Wrapper logger = LogUtil.getLogger();
            logger.DebugLvl("sqlSearchParameter::SelectSearchParamPreference", 5, "Received Parameters: UserGuid[{0}]", userGuid);

            SqlCommand cmd = new SqlCommand("sp_dm2_GetSearchParamPreference");
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.AddWithValue("@i_ParamID", paramId);
            cmd.Parameters.AddWithValue("@i_UserGuid", userGuid);

            return doSelectCommand(cmd);
        }

        /// <summary>
        /// Calls the same procedure as Insert but passes only the user GUID, preferred value and
        /// name taken from the arguments, and returns whatever rows the procedure selects; unlike
        /// Insert, this method has no catch.
        /// </summary>
        internal DataTable SaveSearchParamPreference(string paramName, string userGuid, string preferredValue)
        {
            EvDebugDM2Wrapper logger = LogUtil.getLogger();
            logger.DebugLvl("sqlSearchParameter::SelectSearchParamPreference", 5, "Received Parameters: ParamName[{0}], UserGuid[{1}], PreferredValue[{2}]",
                paramName, userGuid, preferredValue);

            SqlCommand cmd = new SqlCommand("sp_dm2_AddSearchParamPreference");
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.AddWithValue("@i_UserGuid", userGuid);
            cmd.Parameters.AddWithValue("@i_PreferredValue", preferredValue);
            cmd.Parameters.AddWithValue("@i_Name", paramName);

            return doSelectCommand(cmd);
        }
    }

}
