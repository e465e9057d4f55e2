using System;
using System.Collections;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using System.Net;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.IO;
using System.Text;
using System.Resources;
using System.Runtime.CompilerServices;
using System.ComponentModel;


namespace SPV2DirectDipHelper
{public class DirectDipHelperClass
{
////////////////////////////////////////////////////////////////////
//	WritetPrivateProfileString
//
//	Intent: writes a string to any ini file
//
//
//	Declare Function WritePrivateProfileString Lib "kernel32"
//		 Alias "WritePrivateProfileStringA"
//		(ByVal lpApplicationName As String, 
//		 ByVal lpKeyName As String, 
//		 ByVal lpString As String, 
//		 ByVal lpFileName As String) As Long
[DllImport("kernel32.dll")]
private static extern int WritePrivateProfileString(string lpAppName,string lpKeyName,string lpString,string lpFileName);

	
////////////////////////////////////////////////////////////////////
//	GetVirtualServerIP
//
//	Intent: Determines the IP of the front end Web Server
//
//	Notes: VirtualServer must be set
//
////////////////////////////////////////////////////////////////////

private string GetVirtualServerIP(ref string errExceptionMsg, SPVirtualServer VirtualServer)
	{

		try
		{
			int iPort = VirtualServer.Port;

			String sHostName = VirtualServer.HostName;
			IPHostEntry IPMachine = Dns.GetHostEntry(Dns.GetHostName());
			IPAddress[] ServerIP = IPMachine.AddressList;

			
			return String.Format("https://{0}:{1}",ServerIP[0].ToString(),iPort);
		}

		catch(Exception exc)
		{
			// A null return tells the callers to skip this virtual server; the message stays in
			// errExceptionMsg even if the caller later returns true.
			errExceptionMsg = exc.ToString() ;
			return null;
		}
	}


////////////////////////////////////////////////////////////////////
//	GetSPConfig
//
//	Intent:  Writes the front end server name and the configuration
//			 database info to the given ini file
//
////////////////////////////////////////////////////////////////////
public  bool GetSPConfig(ref string errExceptionMsg, string sOutIniFile)
{
	String SQLInstance = "";
	String SQLConfigDb = "";
	String ClientName = "";

	try
	{
		SPGlobalAdmin spGlobalAdmin = new SPGlobalAdmin();
		
		ClientName = System.Net.Dns.GetHostName();
		// An empty host name is treated as a failure before the configuration database is read.
		if (ClientName == "")
			{
				errExceptionMsg = "Cannot find Front End Web Server name in farm" ;
				return false;
			}


		SQLInstance = spGlobalAdmin.ConfigDatabaseServer;
		SQLConfigDb = spGlobalAdmin.ConfigDatabaseName;
		// Both the server and the database name must be non-empty before anything is written.
		if (SQLInstance == "" || SQLConfigDb == "")
			{
				errExceptionMsg = "Cannot find Configuration Database in farm." ;
				return false;
			}


		// These section and key names are the ones the reader of the settings file looks up. The
		// return value of each write is not checked, so a failed write still ends in true.
		WritePrivateProfileString("CvSPInfo2003","CvSPClientName",ClientName,sOutIniFile);
		WritePrivateProfileString("CvSPInfo2003","CvSPSQLInstance",SQLInstance,sOutIniFile);
		WritePrivateProfileString("CvSPInfo2003","CvSPSQLConfigDb",SQLConfigDb,sOutIniFile);
	}
		catch(Exception exc)
	{
		errExceptionMsg = exc.ToString() ;
		return false;
	}

	return true;
}
	

////////////////////////////////////////////////////////////////////
//	GetSPVirtualServers
//
//	Intent: Generates a list of all VirtualServers
//
//	Notes:  Each entry is one line holding the URL of the
//			virtual server followed by its description
////////////////////////////////////////////////////////////////////
public bool GetSPVirtualServers(ref string errExceptionMsg, string sOutFile)
{
	ArrayList Servers;

	try
   	{
		Servers = new ArrayList();
		SPGlobalAdmin spGlobalAdmin = new SPGlobalAdmin();

		SPVirtualServerCollection vscAllVirtualServers = spGlobalAdmin.VirtualServers;

			foreach (SPVirtualServer vs in vscAllVirtualServers)
			{                
				// Disabled and soft-deleted virtual servers are skipped, and so are servers with
				// no sites.
				switch (vs.State)
				{
						case SPVirtualServerState.Disabled:
							break;
						case SPVirtualServerState.SoftDeleted:
							break;
						default:
							if (vs.Sites.Count > 0)
							{
								if (vs.Url.Scheme.ToLower() == "https")
								{
									String sServer = GetVirtualServerIP(ref errExceptionMsg, vs) ; 
									if (sServer != null)
									{
										Servers.Add(String.Format("{0}   '{1}'",sServer,vs.Description));
									}
								}
								else
								{
				
									String[] sLines = new String[2];
									sLines[0] = vs.Url.ToString();
									sLines[1] = vs.Description;

									if (! Servers.Contains(sLines[0]))
									{
										Servers.Add(String.Format("{0}   '{1}'",sLines[0],sLines[1]));
									}
								}
							}
							break;
				}
			}
		
		// Each line starts with the URL, so the sort puts the file in URL order.
		Servers.Sort();

		if (Servers.Count > 0)
		{
			// The file is replaced only when there is at least one entry; with none, the old file
			// is left as it was and false is returned.
			if (File.Exists(sOutFile))
				File.Delete(sOutFile);

			StreamWriter sw = new StreamWriter(sOutFile, false, Encoding.UTF8);
			foreach( String svr in Servers)  
				sw.WriteLine(svr);
			sw.Flush();
			sw.Close();
		}
		else
		{
			errExceptionMsg = "No valid Virtual Servers found." ;
			return false;
		}
	}
		catch(Exception exc)
	{
		errExceptionMsg = exc.ToString() ;
		return false;
	}
	return true;
}


////////////////////////////////////////////////////////////////////
//	GetSPVirtualServers	(version with bForDD argument)
//
//	Intent: Generates a list of all VirtualServers
//
//	Notes:    This is the DirectDip format which consist of three lines in 
//			  the output file. DD expects all subscription info will stored in three lines
//			  with the output to the file being in this order
//			  Line 1.  The virtual server GUID
//			  Line 2.  The URL of the virtual server
//			  Line 3.  The state of the virtual server (Not used by DD)
//	
//	Inputs: bForDD = True to indicate that the output file is to be used by DD 
////////////////////////////////////////////////////////////////////
public bool GetSPVirtualServers(ref string errExceptionMsg, string sOutFile, bool bForDD)
{
	
	// With false, the readable one-line-per-entry list is written instead.
	if (! bForDD)
	{
		return GetSPVirtualServers(ref errExceptionMsg, sOutFile);
	}
	else
	{
		//For DD create a line entries with the format of <VirtualServerGUID><URL><State>
		ArrayList Servers = new ArrayList();

		try
		{
			SPGlobalAdmin spGlobalAdmin = new SPGlobalAdmin();

			SPVirtualServerCollection vscAllVirtualServers = spGlobalAdmin.VirtualServers;

			foreach (SPVirtualServer vs in vscAllVirtualServers)
			{                
				switch (vs.State)
				{
						case SPVirtualServerState.Disabled:
							break;
						case SPVirtualServerState.SoftDeleted:
							break;
						default:
							if (vs.Sites.Count > 0)
							{
								if (vs.Url.Scheme.ToLower() == "https")
								{
									String sServer = GetVirtualServerIP(ref errExceptionMsg, vs) ; 
									if (sServer != null)
									{
										// Each entry is always three lines in this order: GUID,
										// URL, then state. All three are added together, so the
										// list length stays a multiple of three and a reader can
										// take the file three lines at a time.
										Servers.Add(vs.VirtualServerId.ToString());
										Servers.Add(sServer);										
										// The state is written as its integer value, not its name.
										Servers.Add(((int) vs.State).ToString());
									}
								}
								else
								{
									
									String sServer = vs.Url.ToString();

									// Lists each URL only once; a repeated URL gets no entry at
									// all, so its GUID and state are not written either.
									if (! Servers.Contains(sServer))
									{
										Servers.Add(vs.VirtualServerId.ToString());
										Servers.Add(sServer);
										Servers.Add(((int)vs.State).ToString());
									}
								}
							}
							break;
				}
			}

			// This list is not sorted, because sorting would split up the three-line entries.
			if (Servers.Count > 0)
			{
				if (File.Exists(sOutFile))
					File.Delete(sOutFile);

				StreamWriter sw = new StreamWriter(sOutFile, false, Encoding.UTF8);
				foreach( String svr in Servers)  
					sw.WriteLine(svr);
				sw.Flush();
				sw.Close();
			}
			else
			{
				errExceptionMsg = "No valid Virtual Servers found." ;
				return false;
			}
		}
			catch(Exception exc)
		{
			errExceptionMsg = exc.ToString() ;
			return false;
		}

		 return true;
	}

}


}
}
