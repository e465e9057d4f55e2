/*
 * Reads and changes farm-wide Office Server search configuration through the SharePoint object
 * model. Global search settings can be exported two ways: into SharePointEntities objects, or as
 * key=value lines under a "[Global Search Settings]" header in a text stream.
 * RestoreGlobalSearchSettings parses that text layout back with the kernel32 profile APIs and
 * applies it to the "OSearch" service. The proxy-bypass, proxy-server and rule lists are read and
 * written by their non-public field names through the reflection helpers. The other methods list
 * index locations, resolve a search context name, and pause or resume crawls for a named shared
 * services provider; each reports failure through a ref message string and a non-zero return.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.Office.Server.Search;
using Microsoft.Office.Server;
using Microsoft.Office.Server.Administration;
using Microsoft.Office.Server.Search.Administration;
using SharepointXmlEntities;

namespace MossOfficeServer
{
	/// <summary>
	/// Holds no instance state. Each method looks up its own farm, service or context objects, so
	/// calls do not depend on one another except that restore expects the text layout written by
	/// the StreamWriter export.
	/// </summary>
	public class OfficeServerSearch
	{
		#region Class Members

		/// <summary>
		/// Used by RestoreGlobalSearchSettings to read string entries. The return value is the
		/// number of characters copied into the buffer, capped by nSize, so an entry that is
		/// present but empty returns 0.
		/// </summary>
		[DllImport("kernel32.dll")]
		private static extern int GetPrivateProfileString(string lpAppName, string lpKeyName,string lpString, System.Text.StringBuilder lpReturnedString, int nSize, string lpFileName);
		/// <summary>
		/// Returns nDefault when the key is missing. The restore code passes -1 as the default, so
		/// a stored value of -1 cannot be told apart from a missing key.
		/// </summary>
		[DllImport("kernel32.dll")]
		private static extern int GetPrivateProfileInt(string lpAppName, string lpKeyName,int nDefault, string lpFileName);
		[DllImport("kernel32.dll")]
		private static extern int WritePrivateProfileString(string lpAppName,string lpKeyName,string lpString,string lpFileName);

		#endregion


		/// <summary>
		/// Looks the field up on the runtime type of instance, whatever its visibility. If no field
		/// has that name, field is null and GetValue throws; every caller in this class wraps the
		/// call in a try block.
		/// </summary>
		public object GetPrivateFieldValue(object instance, string name)
		{
			Type type = instance.GetType();
			FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
			return field.GetValue(instance);
		}
		/// <summary>
		/// Counterpart of GetPrivateFieldValue. The value must be assignable to the field's type,
		/// or SetValue throws, which surfaces in the caller's catch block.
		/// </summary>
		private void SetPrivateFieldValue(object instance, string name, object value)
		{
			Type type = instance.GetType();
			FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
			field.SetValue(instance, value);
		}

		/// <summary>
		/// Gets SSP Search Index Locations
		/// </summary>
		/// <param name="_liIndexInfo">Dictionary of Search Index information keyed by search application guid</param>
		/// <param name="errExceptionMsg">string containing exception message</param>
		/// <returns>0 on success, -1 on failure</returns>
		public int GetIndexLocations(ref Dictionary<string, SearchApplicationInformation> _liIndexInfo, ref string errExceptionMsg)
		{
			SearchServiceInstance sinst;

			try
			{
				// Only servers that have a search service instance in the Index or IndexQuery role
				// add entries, so query-only servers are skipped.
				foreach (SPServer svr in SPFarm.Local.Servers)
				{
					sinst = svr.ServiceInstances.GetValue<SearchServiceInstance>();
					
					if (sinst != null)
					{
						if (sinst.Role == Role.Index || sinst.Role == Role.IndexQuery)
						{
							// Walks IndexLocations by position: the value at nI is the index path,
							// and Keys[nI] is the search application guid it belongs to. If a guid
							// repeats across servers or is already in the dictionary, Add throws
							// and the method returns -1, leaving earlier entries in the caller's
							// dictionary.
							for (int nI = 0; nI < sinst.IndexLocations.Count; nI++)
							{
								SearchApplicationInformation tmpSearchApplicationInformation=new SearchApplicationInformation();
								tmpSearchApplicationInformation.IndexLocation = sinst.IndexLocations[nI];
								tmpSearchApplicationInformation.SearchAppGuid = sinst.IndexLocations.Keys[nI];
								tmpSearchApplicationInformation.ServerName =sinst.Server.Name;			
								_liIndexInfo.Add(tmpSearchApplicationInformation.SearchAppGuid, tmpSearchApplicationInformation);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Only the message is kept, not the stack trace.
				errExceptionMsg = ex.Message;
				return -1;
			}

			return 0;
		}


		/// <summary>
		/// Get Search Context Name
		/// </summary>
		/// <param name="sharedServiceProviderName">string containing sharedServiceProviderName</param>
		/// <param name="searchContextName">string containing searchContextName</param>
		/// <param name="errExceptionMsg">string containing exception</param>
		/// <returns>0 on success, -1 on failure</returns>
		public int GetSearchContextName(string sharedServiceProviderName, ref string searchContextName, ref string errExceptionMsg)
		{
			try
			{
				// The SSP is resolved by name. An unknown name throws, is reported through
				// errExceptionMsg, and leaves searchContextName as the caller passed it.
				ServerContext sscServerContext = ServerContext.GetContext(sharedServiceProviderName);
				SearchContext sc = SearchContext.GetContext(sscServerContext);
				searchContextName = sc.Name;
			}
			catch (Exception ex)
			{
				errExceptionMsg = ex.Message;
				return -1;
			}
			return 0;
		}


		/// <summary>
		/// GetGlobalSearchSettings
		/// </summary>
		/// <param name="spEntities">SharePointEntities to store xml Data</param>		
		/// <param name="errExceptionMsg">string containing errExceptionMsg</param>
		/// <returns>0 on success, -1 on failure</returns>
		public int GetGlobalSearchSettings(ref SharePointEntities spEntities, ref string errExceptionMsg)
		{
			try
			{
				// If the lookup yields null, the first property read below throws and the outer
				// catch returns -1.
				SearchService searchService = SPFarm.Local.Services.GetValue<SearchService>("OSearch");

				// Replaces whatever array spEntities held with a single element, so a second call
				// overwrites the first result.
				spEntities.GlobalSearchSettings = new GlobalSearchSettings[1];
				spEntities.GlobalSearchSettings[0] = new GlobalSearchSettings();
				spEntities.GlobalSearchSettings[0].ContactEmail = searchService.ContactEmail;
				spEntities.GlobalSearchSettings[0].ConnectionTimeout = searchService.ConnectionTimeout;
				spEntities.GlobalSearchSettings[0].AcknowledgementTimeout = searchService.AcknowledgementTimeout;
				spEntities.GlobalSearchSettings[0].IgnoreSSLWarnings = searchService.IgnoreSSLWarnings.ToString();
				spEntities.GlobalSearchSettings[0].ProxyType = searchService.ProxyType.ToString();
				// Read through reflection. Convert.ToString turns a null field value into an empty
				// string instead of throwing.
				spEntities.GlobalSearchSettings[0].ProxyBypassLocal = Convert.ToString(GetPrivateFieldValue(searchService, "proxyBypassLocal"));
				spEntities.GlobalSearchSettings[0].InternetIdentity = searchService.InternetIdentity;
				spEntities.GlobalSearchSettings[0].PerformanceLevel = searchService.PerformanceLevel.ToString();

				try
				{
					Uri proxyServer = new Uri(GetPrivateFieldValue(searchService, "proxyServer").ToString());
					spEntities.GlobalSearchSettings[0].ProxyServer = proxyServer.ToString();
				}
				catch { }


				// Each list has its own try block, so a missing or null field skips only that
				// list. The array is sized first, and nC then fills indexes 0 to Length-1.
				int nC = 0;
				try
				{
					string[] proxyBypassAddresses = (string[])GetPrivateFieldValue(searchService, "proxyBypassAddresses");
					spEntities.GlobalSearchSettings[0].ProxyBypassAddress = new GlobalSearchSettingsProxyBypassAddress[proxyBypassAddresses.Length];
					foreach (string pBypassAddress in proxyBypassAddresses)
					{
						spEntities.GlobalSearchSettings[0].ProxyBypassAddress[nC] = new GlobalSearchSettingsProxyBypassAddress();
						spEntities.GlobalSearchSettings[0].ProxyBypassAddress[nC].ProxyBypassAddress = pBypassAddress;
						nC++;
					}					
				}
				catch { }

				int nRs = 0;
				try
				{
					// Same pattern as the bypass addresses: a failure here leaves RuleSite unset
					// without touching the other settings.
					string[] ruleSites = (string[])GetPrivateFieldValue(searchService, "ruleSites");
					spEntities.GlobalSearchSettings[0].RuleSite = new GlobalSearchSettingsRuleSite[ruleSites.Length];
					foreach (string tmpRuleSite in ruleSites)
					{
						spEntities.GlobalSearchSettings[0].RuleSite[nRs] = new GlobalSearchSettingsRuleSite();
						spEntities.GlobalSearchSettings[0].RuleSite[nRs].RuleSite = tmpRuleSite;
						nRs++;
					}					
				}
				catch { }

				int nR = 0;
				try
				{
					// Rule hit rates are an int array, so the cast differs from the two string
					// lists above.
					int[] ruleHitRates = (int[])GetPrivateFieldValue(searchService, "ruleHitRates");
					spEntities.GlobalSearchSettings[0].RuleHitRate = new GlobalSearchSettingsRuleHitRate[ruleHitRates.Length];
					foreach (int tmpRHR in ruleHitRates)
					{
						spEntities.GlobalSearchSettings[0].RuleHitRate[nR] = new GlobalSearchSettingsRuleHitRate();
						spEntities.GlobalSearchSettings[0].RuleHitRate[nR].RuleHitRate = tmpRHR;
						nR++;
					}					
				}
				catch { }

			}
			catch (Exception ex)
			{
				errExceptionMsg = ex.Message;
				return -1;
			}

			return 0;
		}

		/// <summary>
		/// Writes the layout that RestoreGlobalSearchSettings parses. List keys are numbered from 1
		/// and followed by a count; for example, two bypass addresses produce
		/// ProxyBypassAddresses_1, ProxyBypassAddresses_2 and ProxyBypassAddresses_Count=2.
		/// </summary>
		public int GetGlobalSearchSettings(ref StreamWriter swFromFileTrueUTF8, ref string errExceptionMsg)
		{
			try
			{
				SearchService searchService = SPFarm.Local.Services.GetValue<SearchService>("OSearch");

				swFromFileTrueUTF8.WriteLine("[Global Search Settings]");
				swFromFileTrueUTF8.WriteLine("ContactEmail={0}", searchService.ContactEmail);
				swFromFileTrueUTF8.WriteLine("ConnectionTimeout={0}", searchService.ConnectionTimeout);
				swFromFileTrueUTF8.WriteLine("AcknowledgementTimeout={0}", searchService.AcknowledgementTimeout);
				swFromFileTrueUTF8.WriteLine("IgnoreSSLWarnings={0}", searchService.IgnoreSSLWarnings);
				swFromFileTrueUTF8.WriteLine("ProxyType={0}", searchService.ProxyType);
				// Convert.ToBoolean turns null into False, so this key is always written. Restore
				// requires it to be present.
				swFromFileTrueUTF8.WriteLine("ProxyBypassLocal={0}", Convert.ToBoolean(GetPrivateFieldValue(searchService, "proxyBypassLocal")));
				swFromFileTrueUTF8.WriteLine("InternetIdentity={0}", searchService.InternetIdentity);
				swFromFileTrueUTF8.WriteLine("PerformanceLevel={0}", searchService.PerformanceLevel);

				// When no proxy server is available the line is omitted, and restore then leaves
				// the server's proxy server as it is.
				try
				{
					Uri proxyServer = new Uri(GetPrivateFieldValue(searchService, "proxyServer").ToString());
					swFromFileTrueUTF8.WriteLine("ProxyServer={0}", proxyServer);
				}
				catch { }


				// The counter is incremented before each write, which makes the keys 1-based. If
				// the field is null, foreach throws and the catch writes Count=0, which restore
				// reads as an empty list.
				int nC = 0;
				try
				{
					string[] proxyBypassAddresses = (string[])GetPrivateFieldValue(searchService, "proxyBypassAddresses");
					foreach (string pBypassAddress in proxyBypassAddresses)
					{
						nC++;
						swFromFileTrueUTF8.WriteLine("ProxyBypassAddresses_{0}={1}", nC, pBypassAddress);
					}
					swFromFileTrueUTF8.WriteLine("ProxyBypassAddresses_Count={0}", nC);
				}
				catch {
					swFromFileTrueUTF8.WriteLine("ProxyBypassAddresses_Count=0");			
				}

				int nRs = 0;
				try
				{
					string[] ruleSites = (string[])GetPrivateFieldValue(searchService, "ruleSites");
					foreach (string ruleSite in ruleSites)
					{
						nRs++;
						swFromFileTrueUTF8.WriteLine("RuleSites_{0}={1}", nRs, ruleSite);
					}
					swFromFileTrueUTF8.WriteLine("RuleSites_Count={0}", nRs);
				}
				catch
				{
					swFromFileTrueUTF8.WriteLine("RuleSites_Count=0");
				}

				int nR = 0;
				try
				{
					// Values are written as decimal integers and read back with
					// GetPrivateProfileInt, so a stored -1 would be read as missing.
					int[] ruleHitRates = (int[])GetPrivateFieldValue(searchService, "ruleHitRates");
					foreach (int ruleHitRate in ruleHitRates)
					{
						nR++;
						swFromFileTrueUTF8.WriteLine("RuleHitRates_{0}={1}", nR, ruleHitRate);
					}
					swFromFileTrueUTF8.WriteLine("RuleHitRates_Count={0}", nR);
				}
				catch
				{
					swFromFileTrueUTF8.WriteLine("RuleHitRates_Count=0");
				}				

			}
			catch (Exception ex)
			{
				errExceptionMsg = ex.Message;
				return -1;
			}

			return 0;
		}

		/// <summary>
		/// PauseSSPCrawls
		/// </summary>
		/// <param name="sspName">string containing sspName</param>
		/// <param name="errExcetpionMsg">string containing errExceptionMsg</param>
		/// <returns>0 on success, -1 on failure</returns>
		public int PauseSSPCrawls(string sspName, ref string errExcetpionMsg)
		{
			try
			{
				// Pauses every content source first, then background activity. A null
				// ContentSources skips straight to the background pause. If one source throws, the
				// rest are not paused and the ones already paused stay paused.
				ServerContext sscServerContext = ServerContext.GetContext(sspName);
				SearchContext sc = SearchContext.GetContext(sscServerContext);
				Content cont = new Content(sc);
				if (cont.ContentSources != null)
				{
					foreach (ContentSource cs in cont.ContentSources)
					{
						cs.PauseCrawl();
					}
				}
				cont.PauseBackgroundActivity();
			}
			catch (Exception ex)
			{
				errExcetpionMsg = ex.Message;
				return -1;
			}
			return 0;
		}

		/// <summary>
		/// ResumeSSPCrawls
		/// </summary>
		/// <param name="sspName">string containing sspName</param>
		/// <returns>0 on success, -1 on failure</returns>
		public int ResumeSSPCrawls(string sspName, ref string errExceptionMsg)
		{
			try
			{
				// Mirrors PauseSSPCrawls, resuming each content source and then background
				// activity.
				ServerContext sscServerContext = ServerContext.GetContext(sspName);
				SearchContext sc = SearchContext.GetContext(sscServerContext);
				Content cont = new Content(sc);
				if (cont.ContentSources != null)
				{
					foreach (ContentSource cs in cont.ContentSources)
					{
						cs.ResumeCrawl();
					}
				}
				cont.ResumeBackgroundActivity();
			}
			catch (Exception ex)
			{
				errExceptionMsg = ex.Message;
				return -1;
			}
			return 0;
		}

		/// <summary>
		/// RestoreGlobalSearchSettings
		/// </summary>
		/// <param name="spIniFile">string containing spIniFile</param>		
		/// <param name="errExceptionMsg">string containing errExceptionMsg</param>
		/// <returns>0 on success, -1 on failure</returns>
		public int RestoreGlobalSearchSettings(string spIniFile, ref string errExceptionMsg)
		{
			// Must match the export header without its brackets.
			string sect = "Global Search Settings";
			// Each buffer's capacity equals the nSize passed with it, so longer values are cut off
			// at that length.
			StringBuilder strContactEmail = new StringBuilder(256);
			StringBuilder strIgnoreSSLWarnings = new StringBuilder(120);
			StringBuilder strProxyType = new StringBuilder(256);
			StringBuilder strProxyBypassLocal = new StringBuilder(120);
			StringBuilder strInternetIdentity = new StringBuilder(256);
			StringBuilder strPerformanceLevel = new StringBuilder(120);
			StringBuilder strProxyBypassAddresses = new StringBuilder(256);
			StringBuilder strRuleSites = new StringBuilder(256);
			StringBuilder strProxyServer = new StringBuilder(256);

			// -1 doubles as the default passed to GetPrivateProfileInt and the marker for a failed
			// read.
			int connectionTimeout = -1;
			int ackTimeout = -1;
			int proxyBypassAddressCnt = -1;
			int ruleSitesCnt = -1;
			int ruleHitRatesCnt = -1;

			int entryStatus = -1;
			bool bConfigureProxyServer = true;

			// The "NOT_AVAILABLE" default exposes a missing key. The entryStatus check also
			// rejects a key that is present but empty; for example, "ContactEmail=" copies 0
			// characters and fails.
			entryStatus = GetPrivateProfileString(sect, "ContactEmail", "NOT_AVAILABLE", strContactEmail, 256, spIniFile);
			if (strContactEmail.ToString() == "NOT_AVAILABLE" || entryStatus <= 0)
			{
				errExceptionMsg = "Error reading INI entry 'strContactEmail' from file " + spIniFile;
				return -1;
			}

			// A failed integer read returns 1 here, while failed string reads return -1. Only 0
			// means success.
			connectionTimeout = GetPrivateProfileInt(sect, "ConnectionTimeout", -1, spIniFile);
			if (connectionTimeout == -1)
			{
				errExceptionMsg = "Error reading INI entry 'ConnectionTimeout' from file " + spIniFile;
				return 1;
			}

			ackTimeout = GetPrivateProfileInt(sect, "AcknowledgementTimeout", -1, spIniFile);
			if (ackTimeout == -1)
			{
				errExceptionMsg = "Error reading INI entry 'AcknowledgementTimeout' from file " + spIniFile;
				return 1;
			}

			entryStatus = GetPrivateProfileString(sect, "IgnoreSSLWarnings", "NOT_AVAILABLE", strIgnoreSSLWarnings, 120, spIniFile);
			if (strIgnoreSSLWarnings.ToString() == "NOT_AVAILABLE" || entryStatus <= 0)
			{
				errExceptionMsg = "Error reading INI entry 'IgnoreSSLWarnings' from file " + spIniFile;
				return -1;
			}

			entryStatus = GetPrivateProfileString(sect, "ProxyType", "NOT_AVAILABLE", strProxyType, 256, spIniFile);
			if (strProxyType.ToString() == "NOT_AVAILABLE" || entryStatus <= 0)
			{
				errExceptionMsg = "Error reading INI entry 'ProxyType' from file " + spIniFile;
				return -1;
			}

			entryStatus = GetPrivateProfileString(sect, "ProxyBypassLocal", "NOT_AVAILABLE", strProxyBypassLocal, 120, spIniFile);
			if (strProxyBypassLocal.ToString() == "NOT_AVAILABLE" || entryStatus <= 0)
			{
				errExceptionMsg = "Error reading INI entry 'ProxyBypassLocal' from file " + spIniFile;
				return -1;
			}

			entryStatus = GetPrivateProfileString(sect, "InternetIdentity", "NOT_AVAILABLE", strInternetIdentity, 256, spIniFile);
			if (strInternetIdentity.ToString() == "NOT_AVAILABLE" || entryStatus <= 0)
			{
				errExceptionMsg = "Error reading INI entry 'InternetIdentity' from file " + spIniFile;
				return -1;
			}

			entryStatus = GetPrivateProfileString(sect, "PerformanceLevel", "NOT_AVAILABLE", strPerformanceLevel, 120, spIniFile);
			if (strPerformanceLevel.ToString() == "NOT_AVAILABLE" || entryStatus <= 0)
			{
				errExceptionMsg = "Error reading INI entry 'PerformanceLevel' from file " + spIniFile;
				return -1;
			}

			// ProxyServer is the only optional entry. If it is missing or empty,
			// bConfigureProxyServer is cleared and the current proxy server is kept.
			entryStatus = GetPrivateProfileString(sect, "ProxyServer", "NOT_AVAILABLE", strProxyServer, 256, spIniFile);
			if (strProxyServer.ToString() == "NOT_AVAILABLE" || entryStatus <= 0)
			{
				bConfigureProxyServer = false;
			}

			// The count is read before the items and sizes the array. A count of 0 gives an empty
			// array and the loop does not run.
			proxyBypassAddressCnt = GetPrivateProfileInt(sect, "ProxyBypassAddresses_Count", -1, spIniFile);
			if (proxyBypassAddressCnt == -1)
			{
				errExceptionMsg = "Error reading INI entry 'ProxyBypassAddresses_Count' from file " + spIniFile;
				return 1;
			}
			string[] proxyBypassAddresses = new string[proxyBypassAddressCnt];
			// INI keys are 1-based and the array is 0-based; for example, ProxyBypassAddresses_2
			// lands at index 1. The buffer is reused, and each call overwrites its contents.
			for (int nC = 1; nC <= proxyBypassAddressCnt; nC++)
			{
				entryStatus = GetPrivateProfileString(sect, string.Format("ProxyBypassAddresses_{0}", nC), "NOT_AVAILABLE", strProxyBypassAddresses, 256, spIniFile);
				if (strProxyBypassAddresses.ToString() == "NOT_AVAILABLE" || entryStatus <= 0)
				{
					errExceptionMsg = "Error reading INI entry for " + string.Format("ProxyBypassAddresses_{0}", nC) + " from file " + spIniFile;
					return -1;
				}
				proxyBypassAddresses[nC - 1] = strProxyBypassAddresses.ToString();
			}

			ruleSitesCnt = GetPrivateProfileInt(sect, "RuleSites_Count", -1, spIniFile);
			if (ruleSitesCnt == -1)
			{
				errExceptionMsg = "Error reading INI entry 'RuleSites_Count' from file " + spIniFile;
				return 1;
			}
			string[] ruleSites = new string[ruleSitesCnt];
			// Same count-then-items scheme as the bypass addresses, with the same mapping from
			// 1-based keys to 0-based indexes.
			for (int nRs = 1; nRs <= ruleSitesCnt; nRs++)
			{
				entryStatus = GetPrivateProfileString(sect, string.Format("RuleSites_{0}", nRs), "NOT_AVAILABLE", strRuleSites, 256, spIniFile);
				if (strRuleSites.ToString() == "NOT_AVAILABLE" || entryStatus <= 0)
				{
					errExceptionMsg = "Error reading INI entry for " + string.Format("RuleSites_{0}", nRs) + " from file " + spIniFile;
					return -1;
				}
				ruleSites[nRs - 1] = strRuleSites.ToString();
			}

			ruleHitRatesCnt = GetPrivateProfileInt(sect, "RuleHitRates_Count", -1, spIniFile);
			if (ruleHitRatesCnt == -1)
			{
				errExceptionMsg = "Error reading INI entry 'RuleHitRates_Count' from file " + spIniFile;
				return 1;
			}
			int[] ruleHitRates = new int[ruleHitRatesCnt];
			// Each item is read as an integer with -1 as the default, so an entry holding -1 fails
			// the restore.
			for (int nR = 1; nR <= ruleHitRatesCnt; nR++)
			{
				int tmpRHR = GetPrivateProfileInt(sect, string.Format("RuleHitRates_{0}", nR), -1, spIniFile);
				if (tmpRHR == -1)
				{
					errExceptionMsg = "Error reading INI entry for " + string.Format("RuleHitRates_{0}", nR) + " from file " + spIniFile;
					return 1;
				}
				ruleHitRates[nR - 1] = tmpRHR;
			}


			//Now writes ini settings to server
			try
			{
				// Every INI value has been read and checked before this point, so a failed read
				// never reaches the service.
				SearchService searchService = SPFarm.Local.Services.GetValue<SearchService>("OSearch");

				searchService.ContactEmail = strContactEmail.ToString();
				searchService.ConnectionTimeout = connectionTimeout;
				searchService.AcknowledgementTimeout = ackTimeout;
				searchService.InternetIdentity = strInternetIdentity.ToString();
				
				// The comparison ignores case and matches bool.ToString output "True". Any other
				// text sets false.
				if (strIgnoreSSLWarnings.ToString().ToLower() == "true")
					searchService.IgnoreSSLWarnings = true;
				else
					searchService.IgnoreSSLWarnings = false;

				// Same case-insensitive test as IgnoreSSLWarnings, stored through reflection.
				SetPrivateFieldValue(searchService, "proxyBypassLocal", strProxyBypassLocal.ToString().ToLower() == "true");

				// Compares against the lower-cased enum names the export writes. An unrecognised
				// value leaves the current performance level unchanged.
				switch(strPerformanceLevel.ToString().ToLower())
				{
					case "reduced":
						searchService.PerformanceLevel = SearchPerformanceLevel.Reduced;
						break;
					case "partlyreduced":
						searchService.PerformanceLevel = SearchPerformanceLevel.PartlyReduced;
						break;
					case "maximum":
						searchService.PerformanceLevel = SearchPerformanceLevel.Maximum;
						break;
				}

				// An unrecognised proxy type likewise leaves the current value unchanged.
				switch (strProxyType.ToString().ToLower())
				{
					case "default":
						searchService.ProxyType = ProxyType.Default;
						break;
					case "direct":
						searchService.ProxyType = ProxyType.Direct;
						break;
					case "proxy":
						searchService.ProxyType = ProxyType.Proxy;
						break;
				}
				if (bConfigureProxyServer)
				{
					// Invalid URI text throws. The catch then returns before Update runs, so the
					// values assigned above are not persisted.
					SetPrivateFieldValue(searchService, "proxyServer", new Uri(strProxyServer.ToString()));
				}

				// A list is replaced only when its count is above 0, so an empty list in the file
				// keeps the server's existing list.
				if (proxyBypassAddressCnt > 0)
				{
					SetPrivateFieldValue(searchService, "proxyBypassAddresses", proxyBypassAddresses);
				}
				if (ruleSitesCnt > 0)
				{
					SetPrivateFieldValue(searchService, "ruleSites", ruleSites);
				}
				if (ruleHitRatesCnt > 0)
				{
					SetPrivateFieldValue(searchService, "ruleHitRates", ruleHitRates);
				}

				// Persists all the in-memory assignments above in a single call.
				searchService.Update(true);
			}
			catch (Exception ex)
			{
				// Unlike the other methods, this keeps the full exception text, including the
				// stack trace.
				errExceptionMsg = ex.ToString();
				return -1;
			}

			return 0;
		}
	}
}
