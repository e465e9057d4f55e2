/*
 * Holds the column values of one job: every new instance gets a fresh GUID string as JobID, and
 * the copy constructor takes only those columns named in Columns that are non-null in the source.
 * CreateJob inserts through sqlDMJob on a connection the caller supplies, while the lookups and
 * Update build a sqlDMJob from this object and pass their arguments straight through.
 */
using System;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data;

using DM2WebLib;
using DM2WebDB.SQL2005;

namespace DM2WebDB
{
    // dm JOB ID
    public class dmJob: dbBase
    {
        #region "enums"
        public enum Columns
        {
            JobID,
            JobType,
            JobState,
            SessionID,
            UserGUID,
            ContainerID,
            ResultSetID,
            Arguments,
            Progress,
            PendingReason,
            Results,
            StartTime,
            EndTime,
            Attribute
        }
        #endregion

        public dmJob()
        {
            this[Columns.JobID.ToString()] = Guid.NewGuid().ToString();
        }

        public dmJob(dbBase v): this()
        {
            // A non-null JobID in v replaces this generated GUID in the loop below; otherwise the
            // new GUID stays.
            this[Columns.JobID.ToString()] = Guid.NewGuid().ToString();
            string[] cols = Enum.GetNames(typeof(Columns));
            foreach (string c in cols)
            {
                // Null source values are skipped, so defaults such as JobID are kept rather than
                // overwritten with null.
                if(v[c] != null)
                    this[c] = v[c];
            }
        }

        public DataTable GetDMJob(string jobID)
        {
            sqlDMJob db = new sqlDMJob(this);
            return db.SelectByJob(jobID);
        }

        public bool CreateJob(DbConnection conn)
        {
            sqlDMJob db = new sqlDMJob(this);
            return db.Insert(conn);
        }

        public DataTable Select(string userGUID, string sessionID,
            int startPageNumber,
            int itemsOnPage,
            int numPages)
        {
            sqlDMJob db = new sqlDMJob(this);
            return db.Select(userGUID, sessionID,
              startPageNumber,
              itemsOnPage,
              numPages);
        }

        public DataTable GetDMJobByContainer(string restoreBinID)
        {
            sqlDMJob db = new sqlDMJob(this);
            return db.SelectByContainer(restoreBinID );
        }

        /// <summary>
        /// Separate set and clear values for the pending reason and the attribute are forwarded
        /// unchanged to sqlDMJob.Update.
        /// </summary>
        public bool Update(string jobID, EDMJobState state, string results, int progress, string setPendingReason, string clearPendingReason, EDMAttribute setAttr, EDMAttribute clearAttr)
        {
            sqlDMJob db = new sqlDMJob(this);
            return db.Update(jobID, state, results, progress, setPendingReason, clearPendingReason, setAttr, clearAttr);
        }
    }
}
