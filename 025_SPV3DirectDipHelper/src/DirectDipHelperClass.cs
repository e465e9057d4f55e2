/*
 * Collects SharePoint farm details from the local machine and writes them to files. GetSPConfig
 * searches the farm's online services for the configuration database and writes its SQL instance
 * and name, plus this host's name, into an INI section. The GetSPVirtualServers overloads list web
 * applications that are not for administration and have at least one site collection, and write
 * them to a UTF-8 text file. The public methods report failure by returning false with a message
 * in errExceptionMsg instead of throwing.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Text;
using System.IO;

using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;

namespace SPV3DirectDipHelper {
	public sealed class DirectDipHelperClass {

		/// <summary>
		/// Win32 call that writes key=value under a [section] of the named INI file.
		/// </summary>
		[DllImport("kernel32.dll", EntryPoint="WritePrivateProfileString")]
		static extern int WritePrivateProfileString(string lpAppName, string lpKeyName, string lpString, string lpFileName);

		private string GetVirtualServerIP(ref string errExceptionMsg, Microsoft.SharePoint.Administration.SPVirtualServer VirtualServer) {
			string retVal = "";
			string svrName;
			string iPAddress = "";

			try {
				int port = VirtualServer.Port;

				// need to always get the localhost IP Address.
				svrName = VirtualServer.HostName;
				// Resolves the local machine's own name rather than the virtual server's host
				// name, and takes the first address in the list whatever its address family.
				System.Net.IPHostEntry addresses = System.Net.Dns.GetHostEntry(System.Net.Dns.GetHostName());
				System.Net.IPAddress[] ipArr = addresses.AddressList;
				iPAddress = ipArr[0].ToString();

				retVal = String.Format("https://{0}:{1}", iPAddress, port);
			}
			catch (Exception ex) {
				errExceptionMsg = ex.ToString();
				retVal = null;
			}

			return retVal;
		}

		public bool GetSPConfig(ref string errExceptionMsg, string sOutIniFile) {
			string SQLInstance = "";
			string SQLConfigDb = "";
			string strType;
			string clientName = "";

			try {
				SPFarm Farm = SPFarm.Local;

				clientName = System.Net.Dns.GetHostName();

				if (clientName == "") {
					errExceptionMsg = String.Format("Cannot find Front End Web Server name in farm '{0}'", Farm.DisplayName);
					return false;
				}

				bool found = false;

				// Three nested searches: online services, then instances whose runtime type name
				// contains SPDatabaseServiceInstance, then databases whose type name marks them as
				// the configuration database.
				foreach (SPService curService in Farm.Services) {
					if (curService.Status == SPObjectStatus.Online) {
						foreach (SPServiceInstance curInst in curService.Instances) {
							// Looking for Online Database Serivice Instance
							strType = curInst.GetType().ToString();
							if (strType.Contains("SPDatabaseServiceInstance") == true) {
								SPDatabaseServiceInstance SPDBInst = (SPDatabaseServiceInstance)curInst;

								foreach (SPDatabase curDB in SPDBInst.Databases) {
									// Looking for Configuration Database
									strType = curDB.GetType().ToString();
									if (strType.Contains("SPConfigurationDatabase") == true || strType.Contains("Configuration Database") == true) {
										SQLInstance = curDB.ServiceInstance.DisplayName;
										SQLConfigDb = curDB.DisplayName;

										found = true;		// only expecting 1 configuration database
										break;
									}
								}
							}
							// The found flag carries the inner break outward, so the search stops
							// at the first configuration database found.
							if (found) {
								break;
							}
						}
					}
					if (found) {
						break;
					}
				}

				// Both values stay empty when nothing matched, which is reported as a failure
				// before any key is written.
				if (SQLInstance == "" || SQLConfigDb == "") {
					errExceptionMsg = String.Format("Cannot find Configuration Database in farm '{0}'", Farm.DisplayName);
					return false;
				}

				// All three keys go under the CvSPInfo2007 section of the same file.
				WritePrivateProfileString("CvSPInfo2007", "CvSPClientName", clientName, sOutIniFile);

				WritePrivateProfileString("CvSPInfo2007", "CvSPSQLInstance", SQLInstance, sOutIniFile);

				WritePrivateProfileString("CvSPInfo2007", "CvSPSQLConfigDb", SQLConfigDb, sOutIniFile);
			}
			catch (Exception ex) {
				errExceptionMsg = ex.ToString();
				return false;
			}

			return true;
		}

		public bool GetSPVirtualServers(ref string errExceptionMsg, string sOutFile) {
			try {
				ArrayList    vsUrlList = new ArrayList();

				SPWebApplicationCollection     webApplications = SPWebService.ContentService.WebApplications;

				foreach (SPWebApplication webApp in webApplications) {
					// Skips administration applications and applications with no site collections.
					if (webApp.IsAdministrationWebApplication == false && webApp.Sites.Count > 0) {
						// only for Web Apps that are not Administation Apps
						string templateChild = String.Format("{0}  '{1}'", webApp.GetResponseUri(SPUrlZone.Default).ToString(), webApp.DisplayName);

						// Drops exact duplicate lines before sorting.
						if (vsUrlList.Contains(templateChild) == false) {
							vsUrlList.Add(templateChild);
						}
					}
				}

				vsUrlList.Sort();

				if (vsUrlList.Count > 0) {
					// The old file is replaced only when there is something to write; an empty
					// result returns false and leaves any existing file unchanged.
					if (File.Exists(sOutFile) == true) {
						File.Delete(sOutFile);
					}

					// Create TEXT output file with UTF-8 Encoding
					StreamWriter swAnsi = new StreamWriter(sOutFile, false, Encoding.UTF8);

					foreach (string vsName in vsUrlList) {
						swAnsi.WriteLine(vsName);
					}
					swAnsi.Flush();
					swAnsi.Close();
				}
				else {
					errExceptionMsg = String.Format("No valid Virtual Servers found.");
					return false;
				}
			}
			catch (Exception ex) {
				errExceptionMsg = ex.ToString();
				return false;
			}

			return true;
		}

		/// <summary>
		/// With bForDD false this just calls the two-argument overload; with bForDD true it writes
		/// three lines for each application: its Id, its Default-zone URL and a literal "0".
		/// </summary>
		public bool GetSPVirtualServers(ref string errExceptionMsg, string sOutFile, bool bForDD) {
			try {
				if (bForDD == false) {
					return GetSPVirtualServers(ref errExceptionMsg, sOutFile);
				}
				else {
					// Entries are neither de-duplicated nor sorted here, so each three-line group
					// stays together in the order the applications are listed.
					ArrayList vsUrlList = new ArrayList();

					SPWebApplicationCollection webApplications = SPWebService.ContentService.WebApplications;

					foreach (SPWebApplication webApp in webApplications) {
						if (webApp.IsAdministrationWebApplication == false && webApp.Sites.Count > 0) {
							// only for Web Apps that are not Administation Apps
							vsUrlList.Add(webApp.Id.ToString());
							vsUrlList.Add(webApp.GetResponseUri(SPUrlZone.Default).ToString());
							vsUrlList.Add("0");
						}
					}

					if (bForDD == false) {
						vsUrlList.Sort();
					}

					if (vsUrlList.Count > 0) {
						if (File.Exists(sOutFile) == true) {
							File.Delete(sOutFile);
						}

						// Create TEXT output file with UTF-8 Encoding
						StreamWriter swAnsi = new StreamWriter(sOutFile, false, Encoding.UTF8);

						foreach (string vsName in vsUrlList) {
							swAnsi.WriteLine(vsName);
						}
						swAnsi.Flush();
						swAnsi.Close();
					}
					else {
						errExceptionMsg = String.Format("No valid Virtual Servers found.");
						return false;
					}
				}
			}
			catch (Exception ex) {
				errExceptionMsg = ex.ToString();
				return false;
			}

			return true;
		}

	}

}
