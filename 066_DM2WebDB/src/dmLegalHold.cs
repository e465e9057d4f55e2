/*
 * Holds one legal hold (compliance policy) record, with values keyed by the names of the Columns
 * members, and passes most work to a csLegalHold built over that record. Lookups by hold ID, name
 * or user GUID all go through csLegalHold.Select and read only the first returned row. Backup-set
 * operations (details, deletion, admin checks) first fetch the hold, take its BackupsetId and only
 * call the backup-set query when that ID is positive. Delete removes the hold first and then,
 * using the compPolicyId that step returns, its items-to-backup rows. The two owner-permission
 * methods log any exception and report it as false.
 */
using System;
using System.Linq;
using DM2WebDB;
using DM2WebDB.dmInterface;
using DM2WebDB.DorneNia;
using System.Data.Common;
using System.Data;
using System.Collections;
using System.Data.SqlClient;
using System.Xml.Serialization;
using DM2WebLib.Utils;
using DM2WebLib;
using DM2ContentIndexingMsg;

namespace DM2WebDB
{
    public class dmLegalHold : dbBase, IdmLegalHold
    {
        /// <summary>
        /// Only the member names matter here: each is turned into a string and used as a column
        /// key, and the copy constructor copies exactly these names.
        /// </summary>
        public enum Columns : int
        {
            CompPolicyID,
            CompPolicyName,
            CompPolicyDesc,
            RetainUntil,
            BackupsetId,
            Attribute,
            UserGUID,
            CreateTime,
            ModifiedTime,
            ArchGroupName,
            RetentionDays,
            id,
            emailIds,
            flags
        }

        /// <summary>
        /// The values are distinct powers of two, so they can be combined; for example, LEGACY_LH
        /// plus REFCOPY gives 3. Insert and UpdateLegalHold cast the combined value to int before
        /// passing it on.
        /// </summary>
        public enum DM2CompliancePolicy_Flags : int
        {
            DM2_COMPLIANCEPOLICY_LEGACY_LH              = 1,
            DM2_COMPLIANCEPOLICY_REFCOPY                = 2,
            eCPBackupSet                                = 4
        };

        /// <summary>
        /// A new record gets a fresh GUID as its CompPolicyID, Attribute 0 and both timestamps set
        /// to the current UTC time. Insert later reads that CompPolicyID back for the caller.
        /// </summary>
        public dmLegalHold() : base()
        {
            this[Columns.CompPolicyID.ToString()] = Guid.NewGuid();
            this[Columns.Attribute.ToString()] = 0;
            this[Columns.CreateTime.ToString()] = System.DateTime.UtcNow;
            this[Columns.ModifiedTime.ToString()] = System.DateTime.UtcNow;
        }
        /// <summary>
        /// Copies only the Columns-named values that are non-null in v and leaves the rest unset.
        /// Unlike the parameterless constructor, it generates no new ID or timestamps, so
        /// CompPolicyID is whatever v carried.
        /// </summary>
        public dmLegalHold(dbBase v)
        {
            String[] columns = Enum.GetNames(typeof(Columns));
            foreach (String str in columns)
            {
                if (v[str] != null) this[str] = v[str];
            }
        }
        public static IdmLegalHold instance()
        {
            return new dmLegalHold();
        }
        public static IdmLegalHold instance(dbBase v)
        {
            return new dmLegalHold(v);
        }

        
        /// <summary>
        /// Same as the full overload, with a null connection.
        /// </summary>
        public bool Insert(string LHName, string LHDesc, System.DateTime retainDate, int storagePolicyId, int dstClientId, string UserGUID, string mailIds, DM2CompliancePolicy_Flags flags, ref string compPolicyId, ref int backupSetId)
        {
            return Insert(LHName, LHDesc, retainDate, storagePolicyId, dstClientId, UserGUID, mailIds, flags, ref compPolicyId, ref backupSetId, null);
        }
        /// <summary>
        /// compPolicyId is read from this record's CompPolicyID column only after the insert
        /// succeeds. On failure it is left unchanged and false is returned.
        /// </summary>
        public bool Insert(string LHName, string LHDesc, System.DateTime retainDate, int storagePolicyId, int dstClientId, string UserGUID, string mailIds, DM2CompliancePolicy_Flags flags, ref string compPolicyId, ref int backupSetId, DbConnection conn)
        {
            csLegalHold obj = new csLegalHold(this);
            if (!obj.Insert(LHName, LHDesc, retainDate, storagePolicyId, dstClientId, UserGUID, mailIds, (int)flags, ref backupSetId, conn)) return false;
            compPolicyId = this[Columns.CompPolicyID.ToString()].ToString();
            return true;
        }

        public bool UpdateLegalHold(string LegalHoldName, string LegalHoldDesc, DateTime RetainUntil, int Attribute, string userGUID, string emailIds, DM2CompliancePolicy_Flags flags)
        {
            return new csLegalHold(this).UpdateLegalHold(LegalHoldName, LegalHoldDesc, RetainUntil, Attribute, userGUID, emailIds, (int)flags);
        }

        /// <summary>
        /// A null table, null rows or zero rows all count as not found. Attributes are passed as 0,
        /// and if several holds match the name, the result is still just true.
        /// </summary>
        public bool Exists(string LegalHoldName)
        {
            bool ret = false;
            DataTable dt = new csLegalHold(this).Select(null, LegalHoldName, null, 0);
            if (dt != null && dt.Rows != null && dt.Rows.Count > 0)
            {
                ret = true;
            }
            else
            {
                ret = false;
            }
            dt = null;
            return ret;
        }

        /// <summary>
        /// Unlike the bool overload, this one returns the raw table and passes the caller's
        /// attribute filter through.
        /// </summary>
        public DataTable Exists(string LegalHoldName, int attributes)
        {
            return new csLegalHold(this).Select(null, LegalHoldName, null, attributes);
        }

        /// <summary>
        /// Each Select overload fills only some of the ID, name and user GUID slots of
        /// csLegalHold.Select, passes null for the others and uses attribute 0 unless one is given.
        /// </summary>
        public DataTable Select(string LegalHoldName, string userGUID)
        {
            return new csLegalHold(this).Select((string)null, LegalHoldName, userGUID, 0);
        }

        public DataTable Select(string LegalHoldID)
        {
            return new csLegalHold(this).Select(LegalHoldID, null, null, 0);
        }

        public DataTable Select(string userGUID, int attributes)
        {
            return new csLegalHold(this).Select(null, null, userGUID, attributes);
        }

        /// <summary>
        /// This function deletes the Legal hold entry in Archive
        /// Manager database
        /// </summary>
        /// <param name="LegalHoldName"></param>
        /// <param name="userGUID"></param>
        /// <param name="userName"></param>
        /// <param name="errStr"></param>
        /// <returns></returns>
        public bool Delete(string LegalHoldName, string userGUID, string userName, ref string errStr)
        {
            // The order matters. The items-to-backup rows are deleted by the compPolicyId that
            // deleteLegalhold returns, so they are only touched after the hold itself was removed.
            // If the first step fails, errStr keeps whatever it set; if the second fails, errStr
            // is overwritten.
            bool ok = false;
            string compPolicyId = string.Empty;
            if (deleteLegalhold(LegalHoldName, userGUID, userName, ref errStr, ref compPolicyId))
            {
                if (new dmLegalHoldItemsToBackup(this).Delete(compPolicyId)) ok = true;
                else errStr = string.Format(" Failed to delete legalhold entries from dm2 database.");
            }
            return ok;
        }
        public bool deleteLegalhold(string LegalHoldName, string userGUID, string userName, ref string errStr, ref string compPolicyId)
        {
            // This call builds csLegalHold without this record, so only the arguments reach the
            // delete.
            return new csLegalHold().deleteLegalhold(LegalHoldName, userGUID, userName, ref errStr, ref compPolicyId);
        }

        public bool RestoreLegalHold( string backupSetId, string ContainerID, int destClientId, string UserGuid, ref int LHRestJobId)
        {
            return new csLegalHold(this).RestoreLegalHold(backupSetId, ContainerID, destClientId, UserGuid, ref LHRestJobId);
        }
        /// <summary>
        /// An empty new DataTable is returned both when no hold matches the ID and when the hold's
        /// BackupsetId is zero or negative. Only a positive backup set ID triggers the details
        /// query.
        /// </summary>
        public DataTable getLegalHoldDetails(string LegalHoldId)
        {
            int backupsetid = 0;
            DataTable dt = new DataTable();
            // Get the backup set ID for this legalhold.
            DataTable table = new csLegalHold(this).Select(LegalHoldId, null, null, 0);
            if (table != null && table.Rows != null && table.Rows.Count > 0)
            {
                backupsetid = Convert.ToInt32(table.Rows[0][Columns.BackupsetId.ToString()]);
                table = null;
            }
            else
            {
                return dt;
            }
            //Get the Job details.
            if(backupsetid > 0)
                return new csLegalHold(this).getLegalHoldDetails(backupsetid);

            return dt;
        }
        public DataTable getLegalHoldDetails(int BackupSetID)
        {
            return new csLegalHold(this).getLegalHoldDetails(BackupSetID);
        }

        /// <summary>
        /// Column names of the table that getLegalHoldDetails returns, read by member name.
        /// </summary>
        public enum GetLegalHoldDetails_Columns : int
        {
            GroupNames,
            ArchGroupId,
            ArchGroupName,
            RetentionDays,
            LastAppend
        }

        //
        //  CreateOnDemandBackupSet db schema
        //
        public enum CreateOnDemandBackupSet_Columns : int
        {
            backupSetId,
            errorString
        }

        /// <summary>
        /// This function deletes the backup set of the Legal hold
        /// </summary>
        /// <param name="LegalHoldName"></param>
        /// <param name="userGUID"></param>
        /// <param name="userName"></param>
        /// <param name="errStr"></param>
        /// <returns></returns>
        public bool deleteBackupSet(string LegalHoldName, string userGUID, string userName, ref string errStr)
        {
            // There are three outcomes. If no hold matches the name and user, the result is false.
            // If the hold has BackupsetId 0 (for example, none was ever created), the result is
            // true and nothing is deleted. Otherwise the result of deleting that backup set is
            // returned, and errStr may be set.
            int backupsetid = 0;
            // Get the backup set ID for this legalhold.
            DataTable table = new csLegalHold(this).Select(null, LegalHoldName, userGUID, 0);
            if (table != null && table.Rows != null && table.Rows.Count > 0)
            {
                backupsetid = Convert.ToInt32(table.Rows[0][Columns.BackupsetId.ToString()]);
                table = null;
            }
            else
            {
                return false;
            }
            if(backupsetid > 0)
                return new csLegalHold(this).deleteBackupSet(backupsetid, userName, ref errStr);

            return true;
        }

        /// <summary>
        /// Column names of the backup-set deletion result.
        /// </summary>
        public enum deleteBackupSet_Columns : int
        {
            errorCode,
            errorString
        }

        /// <summary>
        /// Returns the storage policies usable for legal holds for this user; the other overload
        /// adds a domain and a group list.
        /// </summary>
        public DataTable GetLegalHoldStoragePolicy(string userName)
        {
            return new csLegalHold(this).GetLegalHoldStoragePolicy(userName);
        }

        public DataTable GetLegalHoldStoragePolicy(string userName, string domainName, ArrayList groupList)
        {
            return new csLegalHold(this).GetLegalHoldStoragePolicy(userName, domainName, groupList);
        }

        public enum GetLegalHoldStoragePolicy_Columns : int
        {
            archGroupId,
            archGroupName,
            RetentionDays
        }

        /// <summary>
        /// Three overloads forward to the matching csLegalHold.GetLegalHoldList; the object one
        /// passes a request object through as is.
        /// </summary>
        public DataTable GetLegalHoldList(string userName, int dstClientId)
        {
            return new csLegalHold(this).GetLegalHoldList(userName, dstClientId);
        }

        public DataTable GetLegalHoldList(string userName, string domainName, ArrayList groupList, int dstClientId)
        {
            return new csLegalHold(this).GetLegalHoldList(userName, domainName, groupList, dstClientId);
        }

        public object GetLegalHoldList(object getLHReq)
        {
            return new csLegalHold(this).GetLegalHoldList(getLHReq);
        }

        public enum GetLegalHoldList_Columns : int
        {
            CompPolicyID,
            CompPolicyName,
            CompPolicyDesc,
            RetainUntil,
            BackupsetId,
            Attribute,
            UserGUID,
            CreateTime,
            ModifiedTime
        }

        public enum RestoreLegalHold_Columns : int
        {
            JobId
        }

        /// <summary>
        /// Returns false when the hold is missing or has no positive backup set. Otherwise it
        /// returns true only if the capability query for that backup set, user and destination
        /// client returns at least one row.
        /// </summary>
        public bool checkAdminCapability(string CompPolicyId, string userName, int dstClientId)
        {
            int backupsetid = 0;
            // Get the backup set ID for this legalhold.
            DataTable table = new csLegalHold(this).Select(CompPolicyId, null, null, 0);
            if (table != null && table.Rows != null && table.Rows.Count > 0)
            {
                backupsetid = Convert.ToInt32(table.Rows[0][Columns.BackupsetId.ToString()]);
                table = null;
            }
            else
            {
                return false;
            }

            if (backupsetid > 0)
            {
                table = new csLegalHold(this).checkAdminCapability(backupsetid, userName, dstClientId);
                if (table != null && table.Rows != null && table.Rows.Count > 0)
                {
                    return true;
                }
                return false;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Same flow as the overload above, but the capability query also gets a domain name and
        /// group list.
        /// </summary>
        public bool checkAdminCapability(string CompPolicyId, string userName, string domainName, ArrayList groupList, int dstClientId)
        {
            int backupsetid = 0;
            // Get the backup set ID for this legalhold.
            DataTable table = new csLegalHold(this).Select(CompPolicyId, null, null, 0);
            if (table != null && table.Rows != null && table.Rows.Count > 0)
            {
                backupsetid = Convert.ToInt32(table.Rows[0][Columns.BackupsetId.ToString()]);
                table = null;
            }
            else
            {
                return false;
            }

            if (backupsetid > 0)
            {
                table = new csLegalHold(this).checkAdminCapability(backupsetid, userName, domainName, groupList, dstClientId);
                if (table != null && table.Rows != null && table.Rows.Count > 0)
                {
                    return true;
                }
                return false;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// The result comes entirely from csLegalHold; IsLegalHoldLicenseValid_Columns names its
        /// result column.
        /// </summary>
        public bool IsLegalHoldLicenseValid()
        {
            return new csLegalHold(this).IsLegalHoldLicenseValid();
        }

        public enum IsLegalHoldLicenseValid_Columns : int
        {
            retVal
        }

        /// <summary>
        /// To fetch legalhold info from compPolicy.
        /// </summary>
        /// <param name="LegalHoldName"></param>
        /// <param name="userGUID"></param>
        /// <returns></returns>
        public string getLegalHoldID(string LegalHoldName, string userGUID)
        {
            // Returns an empty string when nothing matches. With several matches, the ID of the
            // first row is used.
            string ret = "";
            DataTable dt = new csLegalHold(this).Select(null, LegalHoldName, userGUID, 0);
            if (dt != null && dt.Rows != null && dt.Rows.Count > 0)
            {
                ret = Convert.ToString(dt.Rows[0][Columns.CompPolicyID.ToString()]);
                dt = null;
            }
            return ret;
        }

        /// <summary>
        /// The result has three distinct values. No matching hold gives the maximum date (the
        /// initial value). A matching hold with a null or DBNull RetainUntil gives the minimum
        /// date. Otherwise the stored date is returned, so callers can tell "not found" from "no
        /// retain date".
        /// </summary>
        public System.DateTime getLegalHoldRetainUntilDate(string LegalHoldName, string userGUID)
        {
            System.DateTime legalHoldRetainUntilDate = DateTime.MaxValue.Date;
            DataTable dt = new csLegalHold(this).Select(null, LegalHoldName, userGUID, 0);
            if (dt != null && dt.Rows != null && dt.Rows.Count > 0)
            {
                if (dt.Rows[0][Columns.RetainUntil.ToString()] == null || Convert.IsDBNull(dt.Rows[0][Columns.RetainUntil.ToString()]))
                {
                    legalHoldRetainUntilDate = DateTime.MinValue.Date;
                }
                else
                    legalHoldRetainUntilDate = Convert.ToDateTime(dt.Rows[0][Columns.RetainUntil.ToString()]);;
                dt = null;
            }
            return legalHoldRetainUntilDate;
        }

        public string getStatesXML()
        {
            return new csLegalHold(this).getStatesXML();
        }

        public string getTagsXML()
        {
            return new csLegalHold(this).getTagsXML();
        }

        /// <summary>
        /// Any exception from the owner update is logged and turned into false.
        /// </summary>
        public bool setOwnerIdByUserGuid()
        {
            try
            {
                return new csLegalHold(this).setOwnerIdByUserGuid();
            }
            catch (Exception e)
            {
                LogUtil.getLogger().logException("dmLegalHold.setOwnerIdByUserGuid", e);
            }

            return false;
        }

        /// <summary>
        /// Same pattern: exceptions are logged and reported as false rather than thrown.
        /// </summary>
        public bool ensureOwnerPermissionsOnLegalHolds()
        {
            try
            {
                return new csLegalHold(this).ensureOwnerPermissionsOnLegalHolds();
            }
            catch (Exception e)
            {
                LogUtil.getLogger().logException("dmLegalHold.enableLegacyLegalHoldsSharing", e);
            }

            return false;
        }
    }
}
