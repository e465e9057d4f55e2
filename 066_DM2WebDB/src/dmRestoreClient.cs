/*
 * Copies another record's keys into a new object and passes restore-client filter arguments
 * unchanged to csRestoreClient, returning its table.
 */
using System;
using System.Data;

using DM2WebLib.Utils;
using DM2WebDB.dmInterface;
using DM2WebDB.DorneNia;

namespace DM2WebDB
{
    /// <summary>
    /// Lists clients that can receive restores, taking them from the DorneNia layer.
    /// </summary>
    public class dmRestoreClient : dbBase
    {
        #region Enumerations
        /// <summary>
        /// Column positions: clientId = 0, clientName = 1, appTypeId = 2.
        /// </summary>
        public enum Columns : int
        {
            clientId = 0,
            clientName,
            appTypeId
        }
        #endregion

        public dmRestoreClient() { }

        public dmRestoreClient(dbBase baseObj)
        {
            foreach (string key in baseObj.dmKeys())
            {
                this[key] = baseObj[key];
            }
        }

        public DataTable GetRestoreClients(String userGUID, String domainName,
            string groupList, int capability, int clientId, int apptypeId, int restoreFlag)
        {
            // All seven filter values pass through as given. Empty or zero values are not checked
            // here.
            return new csRestoreClient(this).GetRestoreClients(userGUID, domainName, groupList, capability, clientId, apptypeId, restoreFlag);
        }
    }
}
