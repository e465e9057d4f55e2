/*
 * Fetches the entity token list as text from the AppCIEntityTokenList stored procedure. The text
 * is the first cell of the first returned row. It is null when the procedure cannot be resolved,
 * when no row comes back, or when the call fails.
 */
using System;
using System.Data;
using System.Data.Linq;
using System.Data.SqlClient;
using System.Xml.Serialization;

using DM2WebLib;
using DM2WebLib.Utils;

namespace DM2WebDB.DorneNia
{
    internal sealed class csEntityToken : csBase
    {
        internal csEntityToken()
        { }
        internal Object getEntityTokens()
        {
            String entityRespAsText = null;
            string sqlCmd = "";

            if (!GetSPToExecute("AppCIEntityTokenList", "99999999999999999999", ref sqlCmd))
                return entityRespAsText;
            try
            {
                SqlCommand cmd = new SqlCommand(sqlCmd);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@localeId", 1); // English
                cmd.Parameters.AddWithValue("@options", 0); // EntityList
                DataTable dt = doSelectCommand(cmd);
                if (dt != null && dt.Rows != null && dt.Rows.Count > 0)
                {
                    // A NULL cell cannot be cast to String. The resulting exception is caught and
                    // logged, and null is returned.
                    entityRespAsText = (String)dt.Rows[0][0];
                }
            }
            catch (Exception e)
            {
                EvDebugHelper.getLogger().DebugLvl("csEntityToken::getEntityTokens", 1, "Failed to get Entity list");
                EvDebugHelper.getLogger().logException("csEntityToken::getEntityTokens", e);
            }
            return entityRespAsText;
        }

    } //class csEntityToken
} //namespace DM2WebDB.DorneNia
