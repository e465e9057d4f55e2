/*
 * Holds one user comment as named column values and passes each insert, select, update and delete
 * to a sqlUserComment built from this object. The two-argument constructor stamps a new comment id
 * and the current UTC time. getCommentID builds on the user-filtered select to return the first
 * matching id.
 */
using System;
using System.Linq;
using DM2WebDB.SQL2005;
using DM2WebLib;
using DM2WebLib.Utils;
using System.Data;
using System.Data.Common;
using DM2ContentIndexingDataContract;

namespace DM2WebDB
{
    public class dmUserComment : dbBase
    {
        public enum Columns
        {
            CommentID,
            UserGUID,
            SessionID,
            ContainerID,
            ResultSetID,
            ParentCommentID,
            Comment,
            CreateTime,
            Attribute
        };

        public enum NewColumns
        {
            ModifiedTime
        };

        public dmUserComment(string userGUID, string sessionID)
        {
            this[Columns.UserGUID.ToString()] = userGUID;
            this[Columns.SessionID.ToString()] = sessionID;
            this[Columns.CommentID.ToString()] = System.Guid.NewGuid();
            this[Columns.CreateTime.ToString()] = System.DateTime.Now.ToUniversalTime();
        }

        public dmUserComment ()
	    {

	    }
	
	    /// <summary>
	    /// The generated id and time, and also the userGUID and sessionID arguments, are
	    /// overwritten by any non-null value that v holds under the same column name.
	    /// </summary>
	    public dmUserComment(dbBase v, string userGUID, string sessionID)
            : this(userGUID, sessionID)
        {
            Array a = Enum.GetNames(typeof(Columns));
            foreach (string col in a)
            {
                if (v[col] != null)
                    this[col] = v[col];
            }
        }

        public bool Insert(DbConnection conn)
        {
            var sqlInsert = new sqlUserComment(this);

            return sqlInsert.Insert(conn);
        }

        /// <summary>
        /// Passes null for the user filter and for the first and last arguments; the three-argument
        /// overload fills in the user.
        /// </summary>
        public DataTable Select(String restoreBinID, String resultSetID)
        {
            return new sqlUserComment(this).Select(null, null, restoreBinID, resultSetID, null);
        }

        public DataTable Select(String restoreBinID, String resultSetID, string userGuid)
        {
            return new sqlUserComment(this).Select(null, userGuid, restoreBinID, resultSetID, null);
        }

        /// <summary>
        /// Returns the CommentID of the first row, or an empty string when nothing matches or that
        /// column is DBNull.
        /// </summary>
        public string getCommentID(string restoreBinID, string resultSetID, string userGuid)
        {
            DataTable commentDetails = Select(restoreBinID, resultSetID, userGuid);

            if (commentDetails != null && commentDetails.Rows.Count > 0)
            {
                if (commentDetails.Rows[0][Columns.CommentID.ToString()] != DBNull.Value)
                    return commentDetails.Rows[0][Columns.CommentID.ToString()].ToString();
            }
            return "";
        }
		
		public bool Update(String commentID, String newComment)
        {
            return new sqlUserComment(this).Update(commentID, newComment);
        }

        public bool Delete(String commentID)
        {
            return new sqlUserComment(this).Delete(commentID);
        }

        /// <summary>
        /// Filters by the request's resultSetID and containerGuid; a null request throws.
        /// </summary>
        public DataTable Select(GetAnnotationReq oGetAnnotationReq)
        {
            return new sqlUserComment(this).Select(oGetAnnotationReq.resultSetID, oGetAnnotationReq.containerGuid);
        }
    }

}
