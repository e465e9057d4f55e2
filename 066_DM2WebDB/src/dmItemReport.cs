/*
 * Records per-item report rows. AddItemReport fills this object's key values from its arguments,
 * XML-encoding the operation info and the item info, then inserts them through a sqlItemReport
 * built from this object. Update instead changes existing rows for a job through a parameterless
 * sqlItemReport, so values held by this instance play no part in it.
 */
using System;
using DM2WebDB.SQL2005;
using DM2ContentIndexingMsg;
using DM2WebLib;


namespace DM2WebDB
{
    public class dmItemReport : dbBase
    {
        public enum Columns
        {
            Id,
            jobId,
            status,
            operationType,
            reason,
            timeOfAction,
            operationInfo,
            aFileID,
            aFileOffset,
            itemInfo,
            errCode,
            CommCellNumber,
            UserName
        }

        public dmItemReport()
        {
            // Id stays 0 unless a copied key replaces it; AddItemReport always overwrites status
            // with its argument.
            this[Columns.status.ToString()]= 0;
            this[Columns.Id.ToString()] = 0;
        }

        /// <summary>
        /// this() has already set these defaults; the keys copied from v are applied afterwards and
        /// replace them, including Id and status.
        /// </summary>
        public dmItemReport(dbBase v): this()
        {
            this[Columns.status.ToString()]= 0;
            this[Columns.Id.ToString()] = 0;

            foreach (string k in v.dmKeys())
            {
                this[k] = v[k];
            }
        }

        public bool AddItemReport(int jobId, EDMResultSetOperationStatus status, EDMResultSetOperation resultSetOperation, DateTime timeOfAction, object operationInfo, long aFileID, long aFileOffset, DMItemInfo itemInfo, int errCode, string domainUserName)
        {
            this[Columns.jobId.ToString()] = jobId;
            this[Columns.status.ToString()] = (int)status;
            this[Columns.operationType.ToString()] = (int)resultSetOperation;
            this[Columns.reason.ToString()] = string.Empty;
            this[Columns.timeOfAction.ToString()] = timeOfAction;
            this[Columns.UserName.ToString()] = domainUserName;
            // itemInfo is dereferenced here, so a null itemInfo throws before the insert is
            // attempted.
            this[Columns.CommCellNumber.ToString()] = itemInfo.commcellId;

            //set operation info
            string opInfo = XMLHelper.encode(operationInfo);
            // A null encoding result is stored as an empty string rather than null; the same rule
            // applies to itemInfo below.
            if (opInfo == null)
                opInfo = string.Empty;
            this[Columns.operationInfo.ToString()] = opInfo;

            //set aFileID and aFileOffset
            this[Columns.aFileID.ToString()] = aFileID;
            this[Columns.aFileOffset.ToString()] = aFileOffset;

            //set itemInfo
            opInfo = XMLHelper.encode(itemInfo);
            if (opInfo == null)
                opInfo = string.Empty;
            this[Columns.itemInfo.ToString()] = opInfo;

            //set errCode
            this[Columns.errCode.ToString()] = errCode;

            // Built only after every column is set, because sqlItemReport is handed this object
            // and reads its values.
            sqlItemReport db = new sqlItemReport(this);
            return db.Insert();
        }

        public bool Update(int jobId, EDMResultSetOperationStatus status, int errCode, string reason)
        {
            sqlItemReport db = new sqlItemReport();
            return db.Update(jobId, (int)status, errCode, reason);
        }

    }
}
