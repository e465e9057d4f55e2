using System;
using Microsoft.Win32;

namespace Pelvevel.Utils
{
	public class RegistryUtils
	{
		private RegistryUtils(String location)
		{	
		}

		
		public static string readRegistry(string _instanceName,string _sectionName,string _regKey)
		{
			string strRegistryValue = "";
			RegistryKey rkCommCellInfo = null;
			try
			{   
				string strBackslash = @"\";
				string productfolder = "SOFTWARE";
				string vendorfolder = "PelveVel Systems";
				string appfolder = "Galaxy";
			
				string productidentifier =  productfolder+ strBackslash +vendorfolder+ strBackslash +appfolder+ strBackslash+_instanceName+strBackslash+_sectionName;
				// OpenSubKey opens the key under HKLM read-only and returns null if it is missing,
				// so no write access is needed. If it throws, the method returns "".
				rkCommCellInfo = Registry.LocalMachine.OpenSubKey(productidentifier);

				if (rkCommCellInfo != null)
				{
					// A missing value converts to "", so an absent value and a failed read both
					// give an empty string.
					strRegistryValue = Convert.ToString(rkCommCellInfo.GetValue(_regKey));
				}
				
			}
			catch (Exception e)
			{
				System.Console.Out.WriteLine(e.StackTrace);
			}
			finally
			{
				if (rkCommCellInfo != null)
				{
					rkCommCellInfo.Close();
				}
			}

			return strRegistryValue;
		}
	}
}
