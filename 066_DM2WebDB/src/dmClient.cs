using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Collections.Generic;
using DM2WebDB.DorneNia;
using DM2WebLib;
using DM2WebLib.Utils;
using DM2WebLib.DM2Cache;

namespace DM2WebDB
{
	/// <summary>
	/// Data-access facade over the CS database for clients, subclients and commcells; each lookup
	/// copies this object's keys into a csClient and delegates, and several add a CSDB cache in
	/// front.
	/// </summary>
	public class dmClient: dbBase
	{
		/// <summary>
		/// Member names are used as column names when reading rows, so renaming one changes which
		/// column is read.
		/// </summary>
		public enum Columns
		{
		r_id,
			r_name,
			r_desc,
			        r_netHostName,
			r_OSId,
			   r_OSName,
			r_hwId,
			   r_hwName,
			r_licenses,
			r_bkpEnabled,
			r_rstEnabled,
			r_deleted,
			r_priority,
			r_clientFlag,
			r_isDraraNor,
			r_encryption,
			r_rsaPubKey,
			r_rsaPriKeySF,
			r_releaseId,
			r_status,
			r_virtual,
			    r_isLicensed,
			r_physClientId,
			   r_physClientName,
			r_DCinstalled,
			r_evmgrcPort,
			r_commCellNumber,
			r_subClientId,
			r_clientId,
			r_bkpSetId,
			r_appTypeId,
			r_commcellId,
			r_guid
		}

		/// <summary>
		/// Column names read by GetAllCells; the member name must match the column returned for
		/// each commcell row.
		/// </summary>
		public enum CommCellColumns
		{
			id,
			number
		}

		public dmClient()
		{

		}
		/// <summary>
		/// Copies every key of v into this object, so the new instance carries the same settings as
		/// v.
		/// </summary>
		public dmClient(dbBase v)
		{

			foreach (string k in v.dmKeys())
			{
				this[k] = v[k];
			}

		}

		/// <summary>
		/// Returns oemId
		/// </summary>
		/// <param name="oemId"></param>
		/// <returns></returns>
		public bool GetOEMID(out int oemId)
		{
			oemId = 0;

			csClient client = new csClient(this);
			return client.GetOEMID(out oemId); ;
		}
		/// <summary>
		/// returns commCellNumber
		/// </summary>
		/// <param name="commCellNumber"></param>
		/// <returns></returns>
		public bool GetCommCellNumber(out int commCellNumber)
		{
			commCellNumber = 0;
			csClient client = new csClient(this);
			return client.GetCommCellNumber(out commCellNumber);
		}

		/// <summary>
		/// Fills the static CommCell map with one number-to-id pair per row; a null or empty table
		/// leaves the map unchanged.
		/// </summary>
		public void GetAllCells()
		{
			csClient client = new csClient(this);
			DataTable data = client.GetAllCommCellNumbers();
			if ((data != null) && (data.Rows.Count > 0))
			{
				foreach (DataRow r in data.Rows)
				{
					CommCell.putEntry(Convert.ToInt32(r[CommCellColumns.number.ToString()]), Convert.ToInt32(r[CommCellColumns.id.ToString()]));
				}
			}
			return;
		}

		/// <summary>
		/// for get active clients
		/// </summary>
		/// <param name="userGUID"></param>
		/// <returns></returns>
		public DataTable GetClients(string userGUID)
		{

			return new csClient(this).GetClients(userGUID);
		}
		/// <summary>
		/// Returns all clients
		/// </summary>
		/// <returns></returns>
		public DataTable GetAllClients()
		{

			return new csClient(this).GetAllClients();
		}
		/// <summary>
		/// client + subclient info
		/// </summary>
		/// <param name="userGUID"></param>
		/// <returns></returns>
		public DataTable GetCIClients(string userGUID)
		{

			return new csClient(this).GetCIClients(userGUID);
		}

		/// <summary>
		/// Retrieves client hostname and id
		/// </summary>
		/// <param name="clientHostName"></param>
		/// <param name="clientID"></param>
		/// <returns></returns>
		public bool GetClient(ref string clientHostName, ref int clientID)
		{
			csClient client = new csClient(this);
			return client.GetClient(ref clientHostName, ref clientID);
		}

		/// <summary>
		/// Retrieves client hostname, id and event manager port
		/// </summary>
		/// <param name="netHostName"></param>
		/// <param name="clientID"></param>
		/// <param name="evmgrcPort"></param>
		/// <returns></returns>
		public bool GetClientInfo(ref string netHostName, ref int clientID, ref int evmgrcPort)
		{
			csClient client = new csClient(this);
			return client.GetClientInfo(ref netHostName, ref clientID, ref evmgrcPort);
		}

		/// <summary>
		/// Returns client info
		/// </summary>
		/// <param name="clientHostName"></param>
		/// <param name="clientID"></param>
		/// <param name="ccn"></param>
		/// <returns></returns>
		public object GetClientInfo(string clientHostName, int clientID, int ccn)
		{
			csClient client = new csClient(this);
			return client.GetClientInfo(clientHostName, clientID, ccn);
		}

		/// <summary>
		/// Returns users detail
		/// </summary>
		/// <returns></returns>
		public DataTable GetUsersDetail()
		{
			csClient client = new csClient();
			return client.GetUsersDetail();
		}

		/// <summary>
		/// Calling client info -> insert query using below function, to get CS hostname
		/// </summary>
		/// <returns></returns>
		public string GetCSHostName()
		{

			// try to get from cache otherwise get from DB and put to cache
			string hostname = String.Empty;
			// A cached blank or whitespace hostname counts as a miss, so the database is queried
			// again.
			object o = CacheImpl.Get("CSHOSTNAME_FROM_CSDB", CacheImpl.CacheEntity.CSDB);

			if (o == null || String.IsNullOrWhiteSpace(hostname = o.ToString()))
			{
				EvDebugDM2Wrapper evdebug = LogUtil.getLogger();
				csClient client = new csClient(this);
				hostname = client.GetCSHostName();
				evdebug.DebugLvl("dmClient::GetCSHostName", EvDebug.CVDebug.LVL1, "CS hostname : [{0}]", hostname);

				// add CS hostname to cache
				if (!String.IsNullOrWhiteSpace(hostname))
					CacheImpl.Add("CSHOSTNAME_FROM_CSDB", hostname, CacheImpl.CacheEntity.CSDB);

			}
			
			return hostname;
		}

		#region fn. GetCSInfo
		/// <summary>
        /// Returns the commcell number and commcell name
        /// </summary>
        /// <param name="commCellNumber"></param>
        /// <param name="csHostName"></param>
        /// <returns></returns>
		public bool GetCSInfo(ref int commCellNumber, ref string csHostName)
		{
			csClient client = new csClient();
			return client.GetCSInfo(ref commCellNumber, ref csHostName);

		}
		#endregion GetCSInfo
		/// <summary>
		/// Given a commcell id return commcell number
		/// </summary>
		/// <param name="commCellId"></param>
		/// <returns></returns>
		public int GetCommCellNumberById(int commCellId)
		{

			int commCellNumber = 0;
			// Get CommCell Number from Cache
			String cacheKey = String.Format("COMMCELL_NUMBER_FOR_CCID_{0}", commCellId);
			// A miss, a non-integer value and the -1 sentinel substituted for null all fall
			// through to the database.
			if ((!int.TryParse(((CacheImpl.Get(cacheKey, CacheImpl.CacheEntity.CSDB) ?? -1).ToString()), out commCellNumber)) || (commCellNumber == -1))
			{

				// if not, get from db
				csClient client = new csClient(this);
				commCellNumber = client.GetCommCellNumberById(commCellId);

				// add CommCellNumber to cache
				if (commCellNumber > 0)
				{
					CacheImpl.Add(cacheKey, commCellNumber, CacheImpl.CacheEntity.CSDB);
					LogUtil.getLogger().DebugLvl("dmClient::GetCommCellNumberById", EvDebug.CVDebug.LVL4, "Added CommCellNumber into Cache for id:[{0}] and value:[{1}]", commCellId, commCellNumber);
				}

			}

			return commCellNumber;
		}

		/// <summary>
		/// Given a sub client guid, retrieve teh subclient-id, get from CS DB when not in cache, or get from cacahe when available
		/// </summary>
		/// <param name="guid"></param>
		/// <returns></returns>
		public int GetSubClientIDByGUID(string guid)
		{
			int subClientId = 0;
			// Get SubClient from Cache
			String cacheKey = String.Format("SUBCLIENT_ID_BY_GUID_{0}", guid);
			// Same cache rule as GetCommCellNumberById: a null entry becomes -1 and forces a
			// database lookup.
			if ((!int.TryParse(((CacheImpl.Get(cacheKey, CacheImpl.CacheEntity.CSDB) ?? -1).ToString()), out subClientId)) || (subClientId == -1))
			{

				// if not, get from db
				csClient client = new csClient(this);
				subClientId = client.GetSubClientIDByGUID(guid);

				// add SubClient id to cache
				if (subClientId > 0)
				{
					CacheImpl.Add(cacheKey, subClientId, CacheImpl.CacheEntity.CSDB);
					LogUtil.getLogger().DebugLvl("dmClient::GetSubClientIDByGUID", EvDebug.CVDebug.LVL4, "Added SubClient GUID into Cache For key guid as [{0}] and subclientid value as :[{1}]", guid, subClientId);
				}

			}

			return subClientId;
		}

		/// <summary>
		/// Given a sub client id, retrieve the subclient guid, get from CS DB when not in cache, or get from cache when available
		/// </summary>
		/// <param name="subclientId"></param>
		/// <returns></returns>
		public string GetSubClientGUIDByID(int subclientId)
		{
			string guid = string.Empty;
			// Get SubClient from Cache
			String cacheKey = String.Format("SUBCLIENT_GUID_BY_ID_{0}", subclientId);
			// Null and empty cache entries both count as a miss; only non-empty guids are ever
			// added.
			if (string.IsNullOrEmpty(guid = ((CacheImpl.Get(cacheKey, CacheImpl.CacheEntity.CSDB)) ?? string.Empty).ToString()))
			{

				// if not, get from db
				csClient client = new csClient(this);
				guid = client.GetSubClientGUIDByID(subclientId);

				// add SubClient guid to cache
				if (!string.IsNullOrEmpty(guid))
				{
					CacheImpl.Add(cacheKey, guid, CacheImpl.CacheEntity.CSDB);
					LogUtil.getLogger().DebugLvl("dmClient::GetSubClientGUIDByID", EvDebug.CVDebug.LVL4, "Added SubClient ID into Cache For key as [{0}] and value as GUID :[{1}]", subclientId, guid);
				}

			}

			return guid;
		}

		/// <summary>
		/// Given a sub client id and commcell number, retrieve the client guid, get from CS DB when not in cache, or get from cache when available
		/// </summary>
		/// <param name="subclientId"></param>
		/// <param name="commCellNumber"></param>
		/// <returns></returns>
		public string GetClientGUIDBySubClientId(int subclientId, int commCellNumber)
		{
			string guid = string.Empty;
			// Get client guid from Cache
			String cacheKey = String.Format("CLIENT_GUID_BY_SUBCLIENT_ID_{0}_{1}", subclientId, commCellNumber);
			if (string.IsNullOrEmpty(guid = ((CacheImpl.Get(cacheKey, CacheImpl.CacheEntity.CSDB)) ?? string.Empty).ToString()))
			{
                LogUtil.getLogger().DebugLvl("dmClient::GetClientGUIDBySubClientId", EvDebug.CVDebug.LVL4, "Did not find client guid in cache. Attempting to fetch from database");
				// if not, get from db
				csClient client = new csClient();
				guid = client.GetClientGuid(subclientId, commCellNumber);

				// add client guid to cache
				if (!string.IsNullOrEmpty(guid))
				{
					CacheImpl.Add(cacheKey, guid, CacheImpl.CacheEntity.CSDB);
					LogUtil.getLogger().DebugLvl("dmClient::GetClientGUIDBySubClientId", EvDebug.CVDebug.LVL4, "Client GUID into Cache For key as [{0}] and value as GUID :[{1}]", cacheKey, guid);
				}

			}

			return guid;
		}

		/// <summary>
		/// Given a client id, retrieve the client guid, get from CS DB when not in cache, or get from cache when available
		/// </summary>
		/// <param name="clientId"></param>
		/// <returns></returns>
		public string GetClientGUID(int clientId)
		{
			string guid = string.Empty;
			// Get client guid from Cache
			String cacheKey = String.Format("CLIENT_GUID_BY_ID_{0}", clientId);
			if (string.IsNullOrEmpty(guid = ((CacheImpl.Get(cacheKey, CacheImpl.CacheEntity.CSDB)) ?? string.Empty).ToString()))
			{
                LogUtil.getLogger().DebugLvl("dmClient::GetClientGUID", EvDebug.CVDebug.LVL4, "Did not find client guid in cache. Attempting to fetch from database");
				// if not, get from db
				csClient client = new csClient();
				guid = client.GetClientGuid(clientId);

				// add client guid to cache
				if (!string.IsNullOrEmpty(guid))
				{
					CacheImpl.Add(cacheKey, guid, CacheImpl.CacheEntity.CSDB);
					LogUtil.getLogger().DebugLvl("dmClient::GetClientGUID", EvDebug.CVDebug.LVL4, "Client GUID into Cache For key as [{0}] and value as GUID :[{1}]", cacheKey, guid);
				}

			}
			else
			{
				LogUtil.getLogger().DebugLvl("dmClient::GetClientGUID", EvDebug.CVDebug.LVL20, "Client GUID found from Cache For key as [{0}] and value as :[{1}]", cacheKey, guid);
			}

			return guid;
		}
		/// <summary>
		/// Retrieves the destination client
		/// </summary>
		/// <param name="ClientID"></param>
		/// <returns></returns>
		public bool GetDestinationClient(ref int ClientID)
		{
			csClient client = new csClient(this);
			return client.GetDestinationClient(ref ClientID);
		}
		/// <summary>
		/// Retrieves the app type of the client
		/// </summary>
		/// <param name="ClientID"></param>
		/// <param name="AppTypeId"></param>
		/// <returns></returns>
		public bool GetAppTypeId(ref int ClientID, ref int AppTypeId)
		{
			csClient client = new csClient(this);
			return client.GetAppType(ref ClientID, ref AppTypeId);
		}
		/// <summary>
		/// Builds a placeholder SqlParameter only to carry the type and parameter names that
		/// GetTableString needs; no command is run.
		/// </summary>
		public static string getTableAsString(DataTable table, string dummyTableName = "dummyTable", string dummyTypeName = "dummyType")
		{
			var pTable = new SqlParameter();
			pTable.TypeName = dummyTypeName;
			pTable.ParameterName = dummyTableName;
			return dbBase.GetTableString(table, pTable);
		}
		
		/// <summary>
		/// Returns timezone from the properties pane
		/// </summary>
		/// <param name="clientId"></param>
		/// <returns></returns>
		public string getClientTimeZoneName(int clientId) {
			csClient client = new csClient();
			string propertyValue = client.getClientProperty(clientId, "timezone");
			if (!String.IsNullOrWhiteSpace(propertyValue))
			{
				//New Jersey ( GMT-05:00) Eastern Time (US & Canada)
				string[] timezone = propertyValue.Split(":".ToCharArray());
				if (timezone != null && timezone.Length > 0)
				{
					propertyValue = timezone[timezone.Length - 1];
					return propertyValue;
				}
			}
			return String.Empty;
		}

		/// <summary>
		/// Returns Master client and sub client association
		/// </summary>
		/// <returns>DataTable</returns>
		public DataTable GetAllClientsAndSubClients()
		{
			

			#region init
			// if either of the count/max values is missing from the cache, the cache is not valid and the association should be recomputed
			object obClientCount = CacheImpl.Get("CLIENT_COUNT");
			object obSubClientCount = CacheImpl.Get("SUBCLIENT_COUNT");
			object obClientMaxCount = CacheImpl.Get("CLIENT_ID_MAX");
			object obSubClientMaxCount = CacheImpl.Get("SUBCLIENT_ID_MAX");
			object obUserCredChangeTime = CacheImpl.Get("USER_CREDENTIALS_TIME_CHANGE");

			int recCount = 0;
			int subClientCount = 0;
			int recMaxID = 0;
			int subclientRecMaxID = 0;
			long userCredChangeTime = 0;

			bool cacheAvailable = false;
			DataTable masterClientSubClientAssociation = null;

			//If cache not null
			if ((obClientCount != null) && (obClientMaxCount != null) && (obSubClientCount != null) && (obSubClientMaxCount != null) && (obUserCredChangeTime!=null))
			{
				//Sanity checks to ensure all read values are stored. 
				//Cast values back to their logical type
				if (obClientCount is Int32)
				{
					recCount = (Int32)obClientCount;
				}
				if (obSubClientCount is Int32)
				{
					subClientCount = (Int32)obSubClientCount;
				}
				if (obClientMaxCount is Int32)
				{
					recMaxID = (Int32)obClientMaxCount;
				}
				if (obSubClientMaxCount is Int32)
				{
					subclientRecMaxID = (Int32)obSubClientMaxCount;
				}
				if (obUserCredChangeTime is long)
				{
					userCredChangeTime = (long)obUserCredChangeTime;
				}
			}
			#endregion

			// is cache still valid ?
			// pass in count/maxValue of both client and subclient tables and the user credentials change time
			cacheAvailable = IsMasterClientSubClientCacheValid(ref recCount, ref recMaxID, ref subClientCount, ref subclientRecMaxID, ref userCredChangeTime);

			// retrieve association table from cache
			if (cacheAvailable)
			{
				object commCellClientSubClientAssociation = CacheImpl.Get("MASTER_CLIENT_SUBCLIENT_COMMCELL_DATATABLE");
				if (commCellClientSubClientAssociation != null && commCellClientSubClientAssociation is DataTable)
				{
					LogUtil.getLogger().DebugLvl("dmClient::GetAllClientsAndSubClients", EvDebug.CVDebug.LVL4, "Got MasterClientSubClientCommCell association DataTable from cache");

					masterClientSubClientAssociation = (DataTable)commCellClientSubClientAssociation;
				}
				else
				{
					// A valid-marker result without the table still forces a rebuild.
					cacheAvailable = false;
				}
			}

			if (!cacheAvailable)
			{
				LogUtil.getLogger().DebugLvl("dmClient::GetAllClientsAndSubClients", EvDebug.CVDebug.LVL1, "MasterClientSubClientCommCell cache not valid/available. Going to call CS db to construct it");

				csClient client = new csClient();
				masterClientSubClientAssociation = client.GetAllClientsAndSubClients();

				// The table and markers are cached only when every marker is positive and the
				// table has rows; otherwise each call queries the database again.
				if ((recCount > 0) && (recMaxID > 0) && (subClientCount > 0))
				{

					if ((recMaxID > 0)
							&&
						(subclientRecMaxID > 0)
							&&
						(userCredChangeTime > 0)
							&&
						(masterClientSubClientAssociation != null)
							&&
						(masterClientSubClientAssociation.Rows.Count > 0)
						)
					{
						// add total count of master/subclienttable to cache
						CacheImpl.Add("CLIENT_COUNT", recCount);
						CacheImpl.Add("CLIENT_ID_MAX", recMaxID);

						CacheImpl.Add("SUBCLIENT_COUNT", subClientCount);
						CacheImpl.Add("SUBCLIENT_ID_MAX", subclientRecMaxID);

						CacheImpl.Add("USER_CREDENTIALS_TIME_CHANGE", userCredChangeTime);

						// The table is added after the markers it depends on.
						CacheImpl.Add("MASTER_CLIENT_SUBCLIENT_COMMCELL_DATATABLE", masterClientSubClientAssociation);
					}
				}
			}

			return masterClientSubClientAssociation;
		}

		/// <summary>
		/// Verify if the cache is still valid by passing in the counts, max ids and user credentials change time
		/// </summary>
		/// <param name="clientCount"></param>
		/// <param name="maxClientID"></param>
		/// <param name="subClientCount"></param>
		/// <param name="maxSubClientID"></param>
		/// <param name="userCredChangeTime"></param>
		/// <returns></returns>
		private bool IsMasterClientSubClientCacheValid(ref int clientCount, ref int maxClientID, ref int subClientCount, ref int maxSubClientID, ref long userCredChangeTime)
		{
			return new csClient().IsMasterClientSubClientCacheValid(ref clientCount, ref maxClientID, ref subClientCount, ref maxSubClientID, ref userCredChangeTime);
		}

		/// <summary>
		/// Get Security info for Preview for the subclientID from CS
		/// </summary>
		/// <param name="subClientID"></param>
		/// <returns></returns>
		public DataRow GetPreviewSecFieldsFromSubClientID(string subClientID)
		{
			DataRow securityInfo = null;

			//Check in cache
			string cacheKey = string.Format("Security_Fields_For_SubClient_{0}", subClientID);
			// Cached in the Security entity, separate from the CSDB lookups above; a null result
			// is never cached.
			object obj = CacheImpl.Get(cacheKey, CacheImpl.CacheEntity.Security);
			if (obj != null && obj is DataRow)
			{
				LogUtil.getLogger().DebugLvl("dmClient::GetPreviewSecFieldsFromSubClientID", EvDebug.CVDebug.LVL4,
					"Got security fields for preview for subclientID:[{0}] from cache", subClientID);

				securityInfo = (DataRow)obj;
			}
			else
			{
				LogUtil.getLogger().DebugLvl("dmClient::GetPreviewSecFieldsFromSubClientID", EvDebug.CVDebug.LVL4,
					"Could not find security fields for preview for subclientID:[{0}] in cache. Going to call CS db to retrieve them.", subClientID);

				csClient client = new csClient();
				securityInfo = client.GetPreviewSecFieldsFromSubClientID(subClientID);

				if (securityInfo != null)
				{
					CacheImpl.Add(cacheKey, securityInfo, CacheImpl.CacheEntity.Security);
				}
				else
				{
					LogUtil.getLogger().DebugLvl("dmClient::GetPreviewSecFieldsFromSubClientID", EvDebug.CVDebug.LVL1,
						"Could not find security fields for preview for subclientID:[{0}] in DB", subClientID);
				}
			}

			return securityInfo;
		}

		/// <summary>
		/// Get the stub retention days for the subclientIDs input, from the user's cache entry when available, otherwise from CS db
		/// </summary>
		/// <param name="subClientIDs"></param>
		/// <param name="userGuid"></param>
		/// <returns></returns>
		public long GetSubClientPruneDetails(List<int> subClientIDs, string userGuid)
		{
			//Check in cache
			long pruneInterval;

			// The cache key is per user, not per subclient list, so a later call for the same user
			// with different ids returns the first cached value.
			object o = CacheImpl.Get("STUB_RETENTION_DAYS_FOR_USER", userGuid);
			if (o != null && o is long)
			{
				pruneInterval = (long)o;
				LogUtil.getLogger().DebugLvl("dmClient::GetSubClientPruneDetails", EvDebug.CVDebug.LVL4,
					"Got stub retention days:[{0}] for user:[{1}] from cache", pruneInterval, userGuid);
			}
			else
			{
				LogUtil.getLogger().DebugLvl("dmClient::GetSubClientPruneDetails", EvDebug.CVDebug.LVL4,
					"Could not find stub retention days for user:[{0}] in cache. Going to make CS fb call", userGuid);

				csClient client = new csClient();
				pruneInterval = client.GetSubClientPruneDetails(subClientIDs);
				// The value is cached even when it is 0.
				CacheImpl.AddToCustomEntity("STUB_RETENTION_DAYS_FOR_USER", pruneInterval, userGuid);
			}

			return pruneInterval;
		}

	

	}

	/// <summary>
	/// Process-wide number-to-id map for commcells, loaded lazily from the CS the first time it is
	/// found empty.
	/// </summary>
	public static class CommCell
	{
		static BiDirectionalCollection<Int32, Int32> cellMap = new BiDirectionalCollection<Int32, Int32>();
		public static void putEntry(int ccn, int ccid)
		{
			cellMap.Add(ccn,ccid);
		}
		/// <summary>
		/// Returns the commcell number for a commcell id
		/// </summary>
		/// <param name="ccid"></param>
		/// <returns></returns>
		public static int getCCN(int ccid)
		{
			int retCcn = -1;

			//load the map from the CS when it is empty
			if (cellMap.Count == 0)
			{
				new dmClient().GetAllCells();
			}

			int ccn = cellMap.getByValue(ccid);

			// A missing or non-positive number is reported as -1.
			if (ccn > 0)
			{
				retCcn = ccn;
				LogUtil.getLogger().DebugLvl("CommCell::getCCN", EvDebug.CVDebug.LVL20,"Returning {0} as ccn for ccid: {1}",retCcn,ccid);
			}
			else
			{
				LogUtil.getLogger().DebugLvl("CommCell::getCCN", EvDebug.CVDebug.LVL1, "Assuming ccn as -1 because program could not find matching ccn for ccid: {0}", ccid);
			}

			return retCcn;
		}

		/// <summary>
		/// Returns the commcell id for a commcell number
		/// </summary>
		/// <param name="ccn"></param>
		/// <returns></returns>
		public static int getCCId(int ccn)
		{
			// A number of -1 maps straight to id 2 without touching the map.
			if (ccn == -1)
				return 2;
			else
			{
				//load the map from the CS when it is empty
				if (cellMap.Count == 0)
				{
					new dmClient().GetAllCells();
				}

				// No positive check here: whatever getByKey returns for an unknown number is
				// passed back as is.
				return cellMap.getByKey(ccn);
			}
		}
	}
}
