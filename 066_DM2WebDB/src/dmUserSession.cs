/*
 * Holds one login session as named column values and passes inserts, deletes, lookups, validity
 * checks and GUID updates to sqlUserSession. The full constructor records the login details with a
 * UTC create time and stores the session state as its integer value. SelectSession and GetUsers
 * turn query rows into a UserSessionDetail and a list of user names.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using DM2ContentIndexingMsg;
using DM2WebDB.SQL2005;
using DM2WebLib;
using DM2WebLib.Utils;
namespace DM2WebDB
{
    public class dmUserSession : dbBase
    {
        public enum Columns
        {
            IP,
            SessionID,
            UserGUID,
            CommCellNumber,
            UserName,
            CreateTime,
            Attribute,
            LastAccessTime,
            TimeOutInMin,
            ConsoleType
        };

        public enum UserSession
        {
            None,
            User_Login,
            User_Logout,
            Time_Out,
            Killed
        }

        public dmUserSession()
        {

        }

        /// <summary>
        /// Copies each Columns entry that is non-null in v; it chains to no other constructor, so
        /// no create time is set unless v has one.
        /// </summary>
        public dmUserSession(dbBase v)
        {
            Array a = Enum.GetNames(typeof(Columns));
            foreach (string col in a)
            {
                if (v[col] != null)
                    this[col] = v[col];
            }
        }

        /// <summary>
        /// LastAccessTime is not set here, and Attribute stores the UserSession value cast to int,
        /// for example 1 for User_Login.
        /// </summary>
        public dmUserSession(string iP, string sessionID, string userGUID, Int32 commCellNumber, string userName, UserSession us, int timeout, int consoleType)
        {
            this[dmUserSession.Columns.IP.ToString()] = iP;
            this[dmUserSession.Columns.UserGUID.ToString()] = userGUID;
            this[dmUserSession.Columns.CommCellNumber.ToString()] = commCellNumber;
            this[dmUserSession.Columns.UserName.ToString()] = userName;
            this[dmUserSession.Columns.SessionID.ToString()] = sessionID;
            this[dmUserSession.Columns.Attribute.ToString()] = (int)us;
            this[dmUserSession.Columns.CreateTime.ToString()] = System.DateTime.UtcNow;
            this[dmUserSession.Columns.TimeOutInMin.ToString()] = timeout;
            this[dmUserSession.Columns.ConsoleType.ToString()] = consoleType;
        }

        /// <summary>
        /// A null or empty userGUID returns false before any database work; the GUID given here is
        /// passed to sqlUserSession instead of the stored UserGUID column.
        /// </summary>
        public bool Insert(DbConnection conn, string userGUID, ref string errorStr)
        {
            if (string.IsNullOrEmpty(userGUID)) {
                return false;
            }
            var sqlInsert = new sqlUserSession(this);
            return sqlInsert.Insert(conn, userGUID, ref errorStr);
        }


        /// <summary>
        /// Takes the GUID from the stored UserGUID column, or an empty string if that column is
        /// unset. After a successful insert the column is written back, which turns a missing value
        /// into an empty string.
        /// </summary>
        public bool Insert(DbConnection conn, string errorStr)
        {
            var sqlInsert = new sqlUserSession(this);
            var userGUID = "";
            if (this[Columns.UserGUID.ToString()] != null)
                userGUID = this[Columns.UserGUID.ToString()].ToString();
            var status = sqlInsert.Insert(conn, userGUID, ref errorStr);
            if (status)
            {
                this[dmUserSession.Columns.UserGUID.ToString()] = userGUID;
                errorStr = userGUID;
            }
            return status;
        }
        
        /// <summary>
        /// Deletes by user name with an empty session id; DeleteSession does the reverse.
        /// </summary>
        public bool Delete(string userName)
        {
            return new sqlUserSession(this).Delete(userName, "");
        }

        public DataTable SelectUserSessions(string userName)
        {
            EvDebugDM2Wrapper LogMgr = LogUtil.getLogger();
            LogMgr.DebugLvl("dmUserSession::SelectUserSessions", 5, "Received Parameters : userName [{0}]", userName);
            // A null or empty name returns an empty table without querying, whereas
            // SelectLoginUsers passes null to sqlUserSession.
            if (userName == null || userName == "")
                return new DataTable();
            return new sqlUserSession(this).Select(userName);
        }

        public DataTable SelectLoginUsers()
        {
            return new sqlUserSession(this).Select(null);
        }

        /// <summary>
        /// Returns null when no row matches, and reads only the first row. A DBNull session id or
        /// IP becomes an empty string, and a DBNull time falls back to the date that Utilities
        /// gives for Unix second 0 before being converted back to Unix time.
        /// </summary>
        public UserSessionDetail SelectSession(string sessionID)
        {
            UserSessionDetail userDetail = null;
            DataTable userSession = new sqlUserSession(this).SelectSession(sessionID);
            if (userSession != null && userSession.Rows.Count > 0)
            {
                DataRow userRow = userSession.Rows[0];
                userDetail = new UserSessionDetail();  
                userDetail.userGUID = Convert.ToString(userRow[Columns.UserGUID.ToString ()]);
                userDetail.userName = Convert.ToString(userRow[Columns.UserName.ToString()]);
                userDetail.sessionID = userRow[Columns.SessionID.ToString()] != DBNull.Value ? Convert.ToString(userRow[Columns.SessionID.ToString()]) : string.Empty;
                userDetail.ipAddress = userRow[Columns.IP.ToString()] != DBNull.Value ? Convert.ToString(userRow[Columns.IP.ToString()]) : string.Empty;

                userDetail.lastLoginTime = (long)Utilities.getUnixTimeFromDateTime(userRow[Columns.CreateTime.ToString()] != DBNull.Value ? Convert.ToDateTime(userRow[Columns.CreateTime.ToString()]) : Utilities.getDateTimeFromUnixSeconds(0));
                userDetail.lastAccessTime = (long)Utilities.getUnixTimeFromDateTime(userRow[Columns.LastAccessTime.ToString()] != DBNull.Value ? Convert.ToDateTime(userRow[Columns.LastAccessTime.ToString()]) : Utilities.getDateTimeFromUnixSeconds (0));  
            }

            return userDetail;
        }

        public bool isSessionValid(string sessionId)
        {
            // The timeout is read from dmSetting on every call rather than stored on the object.
            int timeout = dmSetting.getSessionTimeOut();
            return new sqlUserSession(this).isSessionValid(sessionId, timeout);
        }

        public bool Update(string originalGuid, string userGuid)
        {
            var sqlUpdate = new sqlUserSession(this);
            return sqlUpdate.UpdateUserGUID(originalGuid, userGuid);
        }

        /// <summary>
        /// Returns an empty list when the query gives no rows; otherwise the names are taken in row
        /// order.
        /// </summary>
        public List<string> GetUsers()
        {
            var userList = new List<string>();
            var dt = new sqlUserSession(this).GetUsers();
            var gotData = dt != null && dt.Rows.Count > 0;
            if (gotData)
            {
                foreach (DataRow row in dt.Rows)
                {
                    userList.Add(row[Columns.UserName.ToString()].ToString());
                }
            }
            return userList;
        }

        /// <summary>
        /// Uses a sqlUserSession built without this object's columns, together with an empty user
        /// name.
        /// </summary>
        public bool DeleteSession(string sessionId)
        {
            return new sqlUserSession().Delete(string.Empty, sessionId);
        }
    }
}
