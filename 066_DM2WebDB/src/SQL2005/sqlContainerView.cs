using System;
using System.Data;
using System.Data.SqlClient;
using DM2ContentIndexingMsg;
using DM2WebLib.Utils;
using System.Collections.Generic;
using DM2WebLib;
namespace DM2WebDB.SQL2005
{
    ///<summary>
    ///<include file='sqlContainerView.xml' path='fields/class[@name="sqlContainerView"]/*'></include>
    ///</summary>
    internal class sqlContainerView : sqlBase 
	{
        ///<summary>
        ///<include file='sqlContainerView.xml' path='fields/class[@name="sqlContainerView"]/method[@name="sqlContainerView"]/*'></include>
        ///</summary>
        internal sqlContainerView()
            : base()
		{
		}

        ///<summary>
        ///<include file='sqlContainerView.xml' path='fields/class[@name="sqlContainerView"]/method[@name="sqlContainerView_2"]/*'></include>
        ///</summary>
        internal sqlContainerView(dbBase v)
        {
            // Only columns named in dmDownload.Columns are copied, and only when the source holds
            // a non-null value. Other columns keep their defaults.
            string[] names = System.Enum.GetNames(typeof(dmDownload.Columns));
            foreach (string name in names)
                if (v[name] != null)
                    this[name] = v[name];
        }

        /// <summary>
        /// Returns the text of a value to be bound as a SQL parameter
        /// </summary>
        private static string SqlText(object value)
        {
            // Null becomes an empty string, so callers of this helper never bind NULL.
            return value == null ? string.Empty : value.ToString();
        }

        /// <summary>
        /// This function gets the list of available container view for a user with
        /// the container view request Id and user Id
        /// SQL Name - sp_dm2_GetContainerViews
        /// </summary>
        /// <param name="userGUID">GUID of the user who wants to fetch the container views</param>
        /// <param name="tableOutput">true table processed output[0]; false datarow processed output[1]</param>
		internal DataTable SelectContainerViews(string userGUID, bool tableOutput)
		{
			EvDebugDM2Wrapper e = LogUtil.getLogger();
            // A null user is replaced by an empty string so logging and parameter binding always
            // get a value.
            if (userGUID == null)
                userGUID = "";
            e.DebugLvl("sqlContainerView::SelectContainerViews", 5, "Received Parameters: userGUID[{0}], tableOutput[{1}]", 
                userGUID, tableOutput);

			SqlCommand cmd = new SqlCommand("sp_dm2_GetContainerViews");
			cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.AddWithValue("@i_UserGUID", userGUID);
			cmd.Parameters.AddWithValue("@i_TableOutput", tableOutput);
			return doSelectCommand(cmd);
        }

        internal DataTable getContainerViewDetails(string containerViewId)
        {
            EvDebugDM2Wrapper e = LogUtil.getLogger();
            // Stays null if the query throws, so callers must handle a null table as well as an
            // empty one.
            DataTable dt = null;
            try
            {
                e.DebugLvl("sqlContainerView::getContainerViewDetails", 5, 
                    "Received containerViewId [{0}]", containerViewId);
                string sql = "SELECT B.UserGUID, A.* FROM DMFilterCriteria A JOIN DMContainerView B on "+
                    " A.RequestId = B.RequestId and A.RequestId = @containerViewId";
                SqlCommand cmd = new SqlCommand(sql);
                cmd.CommandType = CommandType.Text;
                cmd.Parameters.AddWithValue("@containerViewId", containerViewId);
                dt = doSelectCommand(cmd);
            }
            catch (Exception e2)
            {
                LogCommandError("getContainerViewDetails", e2, e, "sqlContainerView::getContainerViewDetails");
            }
            return dt;
        }

        /// <summary>
        /// Saved all field values to be filtered in a database table
        /// Steps:
        /// 1. Cleanup all field values if there are any matches
        /// 2. Insert all criterias into the table followed by update to all criteria
        /// </summary>
        /// <param name="list">List of view criteria objects</param>
        /// <returns>true upon success and false otherwise</returns>
        internal bool saveContainerViewDetails(List<ViewFilterCriteria> list)
        {
            EvDebugDM2Wrapper e = LogUtil.getLogger();
            bool result = false;
            try
            {
                e.DebugLvl("sqlContainerView::saveContainerViewDetails", 5, "Received records # [{0}]", list == null ? 0 : list.Count);
                // Form the delete SQL
                // This SQL will be used to refresh current view criteria values in the
                // database tables
                List<String> tempSqlList = new List<string>();
                string tempSql = string.Empty;
                // An empty or null list returns true without touching the database, so the stored
                // criteria stay as they were.
                if (list == null || list.Count == 0)
                    return true;

                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.Text;

                string deleteSql = "DELETE FROM DMFilterCriteria WHERE RequestId = @DeleteRequestId;";
                // Only the first item's RequestId picks the rows to delete. Every item in the list
                // is expected to share that RequestId, or rows of other views stay in place beside
                // the new ones.
                cmd.Parameters.AddWithValue("@DeleteRequestId", SqlText(list[0].RequestId));
                tempSqlList.Add(deleteSql);

                tempSqlList.Add("INSERT INTO DMFilterCriteria(RequestId, CriteriaFieldId, IsRange, Seperator, FilterValues, GroupId, IntraFieldOperator)");
                for (int index = 0; index<list.Count; index++)
                {
                    ViewFilterCriteria vfc = list[index];
                    // Each row gets its own parameter names suffixed with its index, so with three
                    // items the last SELECT reads @RequestId2, @CriteriaFieldId2 and so on. One
                    // command carries all of them.
                    tempSql = string.Format(@"SELECT @RequestId{0}, @CriteriaFieldId{0}, @IsRange{0}, @Seperator{0}, @FilterValues{0}, @GroupId{0}, @IntraFieldOperator{0}
                    ", index);
                    cmd.Parameters.AddWithValue("@RequestId" + index, SqlText(vfc.RequestId));
                    cmd.Parameters.AddWithValue("@CriteriaFieldId" + index, SqlText(vfc.CriteriaFieldId));
                    cmd.Parameters.AddWithValue("@IsRange" + index, vfc.IsRange);
                    cmd.Parameters.AddWithValue("@Seperator" + index, SqlText(vfc.Seperator));
                    cmd.Parameters.AddWithValue("@FilterValues" + index, SqlText(vfc.FilterValues));
                    // A null GroupId is bound as DBNull so the column stores SQL NULL. Other text
                    // fields go through SqlText and store an empty string instead.
                    cmd.Parameters.AddWithValue("@GroupId" + index, (object)vfc.GroupId ?? DBNull.Value);
                    cmd.Parameters.AddWithValue("@IntraFieldOperator" + index, (int)vfc.intraFieldOperator);
                    // UNION goes between SELECTs only, never after the last one, so the statement
                    // ends cleanly before the row-count check.
                    if (index + 1 < list.Count)
                    {
                        tempSql += @"UNION
                        ";
                    }
                    e.DebugLvl("sqlContainerView::saveContainerViewDetails", 5, "SQL built successfully: [{0}]", tempSql);
                    tempSqlList.Add(tempSql);
                }

                // UNION drops duplicate rows, so two identical criteria in the list insert fewer
                // rows than list.Count, and this check then raises a severity 16 error. That error
                // surfaces as an exception, is logged below, and the method returns false.
                tempSqlList.Add("; IF @@ROWCOUNT <> @ExpectedRowCount RAISERROR('Unexpected row count', 16, 1);");
                // The pieces join in order as delete, INSERT header, SELECTs, then the check. The
                // delete therefore runs before the insert in the same batch.
                tempSql = String.Join(" ", tempSqlList.ToArray());
                e.DebugLvl("sqlContainerView::saveContainerViewDetails", 5, "Batch SQL built successfully: [{0}]", tempSql);
                cmd.CommandText = tempSql;
                cmd.Parameters.AddWithValue("@ExpectedRowCount", list.Count);
                doCommand(cmd);
                result = true;
            }
            catch (Exception e2)
            {
                LogCommandError("sp_dm2_ExecuteSql", e2, e, "sqlContainerView::saveContainerViewDetails");
            }
            return result;
        }

        /// <summary>
        /// Deletes all container request
        /// </summary>
        /// <param name="viewId">Container view request id</param>
        /// <returns>true / false depending on the SQL outcome</returns>
        internal bool deleteContainerView(string viewId)
        {
            EvDebugDM2Wrapper e = LogUtil.getLogger();
            bool result = false;
            try
            {
                e.DebugLvl("sqlContainerView::deleteContainerView", 5, "Received input containerViewId:[{0}]", viewId);
                // Criteria rows are deleted before the view row that shares their RequestId.
                string deleteSql = "DELETE FROM DMFilterCriteria WHERE RequestId = @viewId; " +
                    "DELETE FROM DMContainerView WHERE RequestId = @viewId";
                SqlCommand cmd = new SqlCommand(deleteSql);
                cmd.CommandType = CommandType.Text;
                cmd.Parameters.AddWithValue("@viewId", viewId);
                doSelectCommand(cmd);
                // True means only that no exception was thrown. A viewId that matches nothing
                // still returns true.
                result = true;
            }
            catch (Exception e2)
            {
                LogCommandError("sp_dm2_ExecuteSql", e2, e, "sqlContainerView::deleteContainerView");
            }
            return result;
        }
    }
}
