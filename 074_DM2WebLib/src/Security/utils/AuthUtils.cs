using System;
using System.Data;
using System.Data.SqlClient;

namespace DM2WebLib.Security.utils
{
    /// <summary>
    /// Database steps of the two-factor sign-in: the TFA stored procedures run on the
    /// DorneNia database, as Authenticator's own queries do.
    /// </summary>
    public class AuthUtils
    {
        /// <summary>Runs the command on the DorneNia database and returns its first result set.</summary>
        public static DataTable doSelectCommand(SqlCommand cmd, EvDebugDM2Wrapper debug)
        {
            DataTable resultset = new DataTable();
            using (SqlConnection connection = new SqlConnection(dmConf.GetDorneNiaDBConnectionString()))
            {
                cmd.Connection = connection;
                try
                {
                    new SqlDataAdapter(cmd).Fill(resultset);
                }
                catch (Exception ex)
                {
                    debug.Error("AuthUtils::doSelectCommand", "Exception [{0}] running [{1}]", ex.Message, cmd.CommandText);
                    throw;
                }
            }
            return resultset;
        }

        /// <summary>True when the user's two-factor sign-in is switched off (TFA_IsTFADisabledForUser gives a positive value).</summary>
        public static bool IsTFADisabledForUser(int id, EvDebugDM2Wrapper debug)
        {
            SqlCommand cmd = new SqlCommand("TFA_IsTFADisabledForUser");
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.AddWithValue("@id", id);
            DataTable result = doSelectCommand(cmd, debug);
            return result.Rows.Count > 0 && Convert.ToInt32(result.Rows[0][0]) > 0;
        }

        /// <summary>
        /// Has the database mail the user the secret (when not null) and the timestamp or OTP;
        /// the procedure's errorCode and errorString come back through the refs.
        /// </summary>
        public static void EmailTFADetails(int id, string login, string secret, string otp, string mailTo, ref string errorString, ref int errorCode, EvDebugDM2Wrapper debug)
        {
            SqlCommand cmd = new SqlCommand("TFA_EmailDetails");
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.AddWithValue("@id", id);
            cmd.Parameters.AddWithValue("@login", login ?? "");
            cmd.Parameters.AddWithValue("@secret", (object)secret ?? DBNull.Value);
            cmd.Parameters.AddWithValue("@OTP", otp ?? "");
            cmd.Parameters.AddWithValue("@mailTo", mailTo ?? "");
            DataTable result = doSelectCommand(cmd, debug);
            if (result.Rows.Count > 0)
            {
                errorCode = Convert.ToInt32(result.Rows[0]["errorCode"]);
                errorString = Convert.ToString(result.Rows[0]["errorString"]);
            }
        }
    }
}
