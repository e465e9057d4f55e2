using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;
using DM2WebLib;
using DM2WebLib.Utils;

namespace DM2WebDB.SQL2005
{
    /// <summary>
    /// SQL2005 class is used to update,insert,delete records from DMUserComments table.
    /// </summary>
    sealed internal class sqlUserComment : sqlBase
    {
        /// <summary>
        /// Used where a caller only needs the Select, Update or Delete methods and has no column
        /// values to copy.
        /// </summary>
        internal sqlUserComment()
        { }

        /// <summary>
        /// This constructor is used to initialze the sqlUserComment properties.
        /// </summary>
        /// <param name="v">Object of incoming v as dbBase whose user comment columns are copied.</param>
        internal sqlUserComment(dbBase v)
        {
            // Only names listed in dmUserComment.Columns are copied, so a column missing from that
            // enum is silently dropped even when v holds a value for it.
            string[] sArr = System.Enum.GetNames(typeof(dmUserComment.Columns));
            string columnName;

            foreach (string s in sArr)
            {
                columnName = s;
                // Null values are skipped rather than copied, so a column left unset on v stays
                // unset here too.
                if (v[columnName] != null)
                    this[columnName] = v[columnName];
            }
        }

        /// <summary>
        /// This method inserts the user comment information in to DMUserComments table using sp_dm2_AddUserComment Stored Procedure from database.
        /// </summary>
        /// <param name="conn">This is data base connection object to connect to database.</param>
        /// <returns>True if the execution of the SQL Stored Procedure is successful otherwise false.</returns>
        internal bool Insert(DbConnection conn)
        {
            EvDebugDM2Wrapper logger = LogUtil.getLogger();
            try
            {
                SqlCommand l_command = new SqlCommand("sp_dm2_AddUserComment");
                l_command.CommandType = CommandType.StoredProcedure;

                // Each enum name becomes a parameter "@i_" plus the name, so every name must match
                // a parameter of sp_dm2_AddUserComment exactly; for example, the CommentID column
                // is sent as "@i_CommentID".
                string[] sArr = System.Enum.GetNames(typeof(dmUserComment.Columns));
                string columnName;

                foreach (string s in sArr)
                {
                    columnName = s;
                    // Null columns add no parameter at all, so the stored procedure's own defaults
                    // apply to them; a procedure parameter without a default makes the insert fail
                    // and return false.
                    if (this[columnName] != null)
                        l_command.Parameters.AddWithValue("@i_" + columnName, this[columnName]);
                }

                // The caller's connection is passed in here, while Update and Delete pass null to
                // doCommand.
                doCommand(l_command, conn);
            }
            catch (Exception e)
            {
                // Every exception is logged and turned into a false return, so callers see only
                // success or failure and never the exception itself.
                logger.Error("sqlUserComment::Insert", "Failed to execute the command [sp_dm2_AddUserComment].");
                logger.Error("sqlUserComment::Insert", "Exception [{0}]. Error message ...\n\t{1}", e.GetType(), e.Message);
                logger.DebugLvl("sqlUserComment::Insert", 3, "Exception [{0}] stack trace \n{1}", e.GetType(), e.StackTrace);
                // The inner exception is logged as well because it often holds the underlying SQL
                // error behind a wrapping exception.
                if (e.InnerException != null)
                {
                    logger.Error("sqlUserComment::Insert", "InnerException is [{0}]. Error message ...\n\t{1}", e.InnerException.GetType(), e.InnerException.Message);
                    logger.DebugLvl("sqlUserComment::Insert", 3, "InnerException [{0}] stack trace \n{1}", e.InnerException.GetType(), e.InnerException.StackTrace);                        
                }
                return false;
            }

            return true;
        }

        /// <summary>
        /// This method updates the comments in to DMUserComments table using sp_dm2_UpdateUserComment Stored Procedure from database.
        /// </summary>
        /// <param name="commentID">Comment ID is a unique id for each row in DMUserComments</param>
        /// <param name="newComments">The new comments</param>
        /// <returns>True if the execution of the SQL Stored Procedure is successful otherwise false.</returns>
        internal bool Update(string commentID, string newComments)
        {
            EvDebugDM2Wrapper logger = LogUtil.getLogger();

            // Null arguments are sent as empty strings, so a missing id reaches the procedure as
            // "" instead of DBNull.
            if (commentID == null) commentID = "";
            if (newComments == null) newComments = "";

            logger.DebugLvl("sqlUserComment::Update", 5, "Received Parameters: commentID[{0}], newComments[{1}]", commentID, newComments);

            try
            {
                SqlCommand l_command = new SqlCommand("sp_dm2_UpdateUserComment");
                l_command.CommandType = CommandType.StoredProcedure;
                // The enum member is turned into a string by concatenation, so this parameter is
                // named "@i_CommentID"; renaming the enum member renames the parameter.
                l_command.Parameters.AddWithValue("@i_" + dmUserComment.Columns.CommentID, commentID);
                l_command.Parameters.AddWithValue("@i_" + dmUserComment.Columns.Comment, newComments);

                doCommand(l_command, null);
            }
            catch (Exception e)
            {
                logger.Error("sqlUserComment::Update", "Failed to execute the command [sp_dm2_UpdateUserComment].");
                logger.Error("sqlUserComment::Update", "Exception [{0}]. Error message ...\n\t{1}", e.GetType(), e.Message);
                logger.DebugLvl("sqlUserComment::Update", 3, "Exception [{0}] stack trace \n{1}", e.GetType(), e.StackTrace);
                if (e.InnerException != null)
                {
                    logger.Error("sqlUserComment::Update", "InnerException is [{0}]. Error message ...\n\t{1}", e.InnerException.GetType(), e.InnerException.Message);
                    logger.DebugLvl("sqlUserComment::Update", 3, "InnerException [{0}] stack trace \n{1}", e.InnerException.GetType(), e.InnerException.StackTrace);                        
                }
                return false;
            }

            return true;
        }

        /// <summary>
        /// This method deletes the user comments from DMUserComments table using sp_dm2_PruneUserComment Stored Procedure from database.
        /// </summary>
        /// <param name="commentID">Comment ID is a unique id for each row in DMUserComments</param>
        /// <returns>True if the execution of the SQL Stored Procedure is successful otherwise false.</returns>
        internal bool Delete(string commentID)
        {
            EvDebugDM2Wrapper logger = LogUtil.getLogger();

            // A null id is sent as "", so the procedure receives an empty id instead of DBNull.
            if (commentID == null) commentID = "";

            logger.DebugLvl("sqlUserComment::Delete", 5, "Received Parameters: commentID[{0}]", commentID);

            try
            {
                SqlCommand l_command = new SqlCommand("sp_dm2_PruneUserComment");
                l_command.CommandType = CommandType.StoredProcedure;
                l_command.Parameters.AddWithValue("@i_" + dmUserComment.Columns.CommentID, commentID);

                doCommand(l_command, null);
            }
            catch (Exception e)
            {
                logger.Error("sqlUserComment::Delete", "Failed to execute the command [sp_dm2_PruneUserComment].");
                logger.Error("sqlUserComment::Delete", "Exception [{0}]. Error message ...\n\t{1}", e.GetType(), e.Message);
                logger.DebugLvl("sqlUserComment::Delete", 3, "Exception [{0}] stack trace \n{1}", e.GetType(), e.StackTrace);
                if (e.InnerException != null)
                {
                    logger.Error("sqlUserComment::Delete", "InnerException is [{0}]. Error message ...\n\t{1}", e.InnerException.GetType(), e.InnerException.Message);
                    logger.DebugLvl("sqlUserComment::Delete", 3, "InnerException [{0}] stack trace \n{1}", e.InnerException.GetType(), e.InnerException.StackTrace);                        
                }
                return false;
            }

            return true;
        }

        /// <summary>
        /// This method returns the List of user comments as DataTable from DMUserComment based on resultSetID and containerID.
        /// </summary>
        /// <param name="resultSetID">Result Set ID which the comments are binding with</param>
        /// <param name="containerID">The document ID</param>
        /// <returns>User Comments as DataTable</returns>
        internal DataTable Select(string resultSetID, string containerID)
        {
            // CommentSaveTime is the modified time when there is one, otherwise the create time,
            // so an edited comment sorts by its latest edit, newest first.
            string executeText = "SELECT * FROM ( SELECT *, CASE WHEN ModifiedTime IS NOT NULL THEN ModifiedTime ELSE CreateTime END AS CommentSaveTime FROM DMUserComment WHERE ResultSetID = @resultSetID AND ContainerID = @containerID ) A ORDER BY A.CommentSaveTime DESC";
            EvDebugDM2Wrapper logger = LogUtil.getLogger();
            logger.DebugLvl("sqlUserComment::Select", 5, "Received Parameters: resultSetID[{0}], containerID[{1}]", resultSetID, containerID);

            SqlCommand l_command = new SqlCommand(executeText);
            l_command.CommandType = CommandType.Text;
            // Unlike the other methods, null arguments are not replaced here; a null value passed
            // to AddWithValue is not sent as DBNull, so the command can fail.
            l_command.Parameters.AddWithValue("@resultSetID", resultSetID);
            l_command.Parameters.AddWithValue("@containerID", containerID);

            // Nothing catches exceptions in this method, so database errors reach the caller
            // unless doSelectCommand handles them.
            return doSelectCommand(l_command);
        }

        /// <summary>
        /// This method returns the List of user comments as DataTable from DMUserComment based on commentID, userGUID, containerID, resultSetID and parentCommentID.
        /// Uses Stored Procedure sp_dm2_GetUserComment.
        /// </summary>
        /// <param name="commentID">Comment ID is a unique id for each row in DMUserComments</param>
        /// <param name="userGUID">User ID</param>
        /// <param name="containerID">The document ID</param>
        /// <param name="resultSetID">Result Set ID which the comments are binding with</param>
        /// <param name="parentCommentID">Parent Comment ID of the comments to return.</param>
        /// <returns>User Comments as DataTable</returns>
        internal DataTable Select(string commentID, string userGUID, string containerID, string resultSetID, string parentCommentID)
        {
            EvDebugDM2Wrapper logger = LogUtil.getLogger();

            // Every null filter becomes "", so whether an empty string means "match any" is
            // decided inside sp_dm2_GetUserComment.
            if (commentID == null) commentID = "";
            if (userGUID == null) userGUID = "";
            if (containerID == null) containerID = "";
            if (resultSetID == null) resultSetID = "";
            if (parentCommentID == null) parentCommentID = "";

            logger.DebugLvl("sqlUserComment::Select", 5, "Received Parameters: commentID[{0}], userGUID[{1}], containerID[{2}], resultSetID[{3}], parentCommentID[{4}]",
                    commentID, userGUID, containerID, resultSetID, parentCommentID);

            SqlCommand l_command = new SqlCommand("sp_dm2_GetUserComment");
            l_command.CommandType = CommandType.StoredProcedure;
            l_command.Parameters.AddWithValue("@i_CommentID", commentID);
            l_command.Parameters.AddWithValue("@i_UserGUID", userGUID);
            l_command.Parameters.AddWithValue("@i_ContainerID", containerID);
            l_command.Parameters.AddWithValue("@i_ResultSetID", resultSetID);
            l_command.Parameters.AddWithValue("@i_ParentCommentID", parentCommentID);

            return doSelectCommand(l_command);
        }
    }
}
