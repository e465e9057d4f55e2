using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using DM2WebLib.Utils;
using System.Data.SqlClient;

namespace DM2WebDB.DorneNia
{
    /// <summary>
    /// Class for DorneNia Module Operations - Archive File
    /// </summary>
    class csArchiveFile : csBase
    {
        /// <summary>
        /// Instances are created only inside this assembly, as the constructor is internal.
        /// </summary>
        internal csArchiveFile()
        { }

        /// <summary>
        /// Method to fetch a list of invalid Archive File Ids from a list of comma separated Ids
        /// </summary>
        /// <param name="input">Comma separated Archive File Ids</param>
        /// <returns>Data Table containing Invalid Archive File Ids</returns>
        internal DataTable GetInvalidArchiveFileIds(string input)
        {
            DM2WebLib.EvDebugDM2Wrapper logger = LogUtil.getLogger();
            DataTable __output = null;
            try
            {
                string __procName = "GetInvalidArchiveFileIDList";
                string __zeroId = "99999999999999999999";

                logger.DebugLvl("csArchiveFile::GetInvalidArchiveFileIds", 5, "List input:", input);
                // The stored procedure runs only when GetSPToExecute returns true; otherwise null
                // is returned with nothing logged here.
                if(csBase.GetSPToExecute(__procName, __zeroId, ref __procName))
                {
                    SqlCommand __command = new SqlCommand(__procName);
                    __command.CommandType = System.Data.CommandType.StoredProcedure;
                    // The list goes to the procedure unchanged as one string, so splitting and
                    // validating the IDs is left to the database.
                    __command.Parameters.AddWithValue("@ArchFileIDList", input);
                    __output = csBase.doSelectCommand(__command);
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged and swallowed, so callers get null both on failure and
                // when no procedure runs.
                logger.logException("csArchiveFile::GetInvalidArchiveFileIds", e);
            }
            return __output;
        }
    }
}
