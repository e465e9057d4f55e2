/*
 * Answers server lookups through IdmFastServer by forwarding each call to a DorneNia.csFastServer.
 * The table-returning lookups pass this object to csFastServer's constructor, so any key values
 * copied in by the dbBase constructor go with them. getDownloadCenterSearchServer and
 * GetSharepointInfo instead use a parameterless csFastServer, so this instance's values play no
 * part in them.
 */
using System.Collections.Generic;
using System.Data;

using DM2WebDB;
using DM2WebDB.dmInterface;
using DM2WebDB.DorneNia;
using DM2WebLib;
using DM2ContentIndexingMsg;

namespace DM2WebDB
{
    public class dmFastServer : dbBase, IdmFastServer
    {
        #region "enums"
        public enum Columns_GetFastServers
        {
            serverName,
            clientId,
            clientName,
            cloudId,
            hostName,
            baseport,
            version,
            type,
            engineName
        }
        #endregion
        #region "enums"
        public enum Columns_GetShareNamePair
        {
            dirName,
            shareName
        }
        #endregion
        public dmFastServer() { }
        /// <summary>
        /// Copies every key listed by v.dmKeys into this instance, and those values reach
        /// csFastServer because this object is passed to it.
        /// </summary>
        public dmFastServer(dbBase v)
        {
            foreach (string k in v.dmKeys())
            {
                this[k] = v[k];
            }
        }

        public static IdmFastServer instance()
        {
            return new dmFastServer();
        }

        public static IdmFastServer instance(dbBase v)
        {
            return new dmFastServer(v);
        }



        #region IdmFastServer Members
        public DataTable GetFastServers()
        { 
            // The parameterless overload always passes returnAll as false.
            return GetFastServers(false);
        }

        public DM2ContentIndexingDataContract.CIServer getDownloadCenterSearchServer()
        {
            return new csFastServer().getDownloadCenterCloud();
        }

        public DataTable GetFastServers(bool returnAll)
        {
            return new csFastServer(this).GetFastServers(returnAll);
        }
        public DataTable GetFLAServers(List<int> clientIdList)
        {
            return new csFastServer(this).GetFLAServers(clientIdList);
        }
        public DataTable GetShareNamePair(int clientId, int appTypeId)
        {
            return new csFastServer(this).GetShareNamePair(clientId, appTypeId);
        }

        public DM2ContentIndexingDataContract.CIServer GetSharepointInfo(int ClientId)
        {
            csFastServer cs = new csFastServer();
            DM2ContentIndexingDataContract.CIServer sharepointInfo = null;
            object tmpVal = cs.GetSharepointInfo(ClientId);
            // The lookup comes back as object, so anything that is null or not a CIServer yields
            // null instead of throwing an invalid-cast exception.
            if(tmpVal !=null && tmpVal is DM2ContentIndexingDataContract.CIServer)
            {
                sharepointInfo = (DM2ContentIndexingDataContract.CIServer)tmpVal;
            }

            return sharepointInfo;

        }

        #endregion
    }
}
